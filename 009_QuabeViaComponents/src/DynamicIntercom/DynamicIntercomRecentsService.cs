/*
 * Keeps a per-user list of Dynamic Intercom call "recents" in memory and mirrors each entry to its
 * own .txt file under the user's local application data folder. OnLogin must run first: it sets
 * the folder path that every file name depends on, loads the saved entries, and closes any left
 * Ongoing. Call events create, extend or close entries, and every change is written back through
 * SaveFile. Closing an entry also drops older closed entries with the same set of users and trims
 * closed entries beyond ten. GetRecents exposes only closed entries, newest first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Crypto;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace QuabeVia.Components.DynamicIntercom
{
    public class DynamicIntercomRecentsService : IDynamicIntercomRecentsService
    {
        private readonly ILogService                _logService;
        private readonly ISystemIOService           _systemIoService;
        private readonly IUserInfoCacheService      _userInfoCacheService;

        /// <summary>
        /// In-memory entries for the logged-in user, both Ongoing and Closed; OnLogOff clears it
        /// without touching the files on disk.
        /// </summary>
        private readonly ICollection<DynamicIntercomRecent> _recentEntries;

        /// <summary>
        /// Folder for the current user's entry files, set by InitPath at login; GetFileName builds
        /// every read, save and delete path from it.
        /// </summary>
        private string _path;

        /// <summary>
        /// Cap on closed entries: GetRecents returns at most this many, and RemoveOldEntries
        /// deletes the rest from memory and disk.
        /// </summary>
        private const int MaxEntries = 10;

        public DynamicIntercomRecentsService(ILogService logService, ISystemIOService systemIoService, IUserInfoCacheService userInfoCacheService)
        {
            _logService             = logService;
            _systemIoService        = systemIoService;
            _userInfoCacheService   = userInfoCacheService;

            _recentEntries = new List<DynamicIntercomRecent>();
        }
        
        #region Implementation of IDynamicIntercomRecentsService

        /// <summary>
        /// Called when a Dynamic Intercom call has been placed.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="users"></param>
        public void CreateRecentEntry(string id, IEnumerable<IDynamicIntercomUserStatus> users)
        {
            // Looks the id up first, so placing a call again with the same id reuses the entry
            // instead of adding a second one.
            var recentEntry = _recentEntries.FirstOrDefault(x => x.Id == id);

            if (recentEntry != null)
            {
                _logService.Info($"Restated Dynamic Intercom {id}");
                // The stored user list is kept as it was; the users passed in are ignored on this
                // path.
                recentEntry.Status = DynamicIntercomRecentStatus.Ongoing;
                SaveFile(recentEntry.Id);
                return;
            }

            // Users are copied with only Id, FullName and UserName, so DialPlan and
            // IsSipDynamicUser keep their defaults here.
            recentEntry = new DynamicIntercomRecent(id, MapToRecentUsers(users));

            _recentEntries.Add(recentEntry);

            SaveFile(recentEntry.Id);
        }

        /// <summary>
        /// Called when a Sip Dynamic User Intercom call has been placed.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="userName"></param>
        /// <param name="fullName"></param>
        /// <param name="dialplan"></param>
        public void CreateSipDynamicEntry(string id, string userName, string fullName, string dialplan)
        {
            // The single user is flagged IsSipDynamicUser and keeps its dial plan, which
            // MapToRecentUser would not copy.
            var user = new DynamicIntercomUser
            {
                UserName        = userName,
                FullName        = fullName,
                DialPlan        = dialplan,
                IsSipDynamicUser = true
            };

            var recentEntry = new DynamicIntercomRecent(id, new List<IDynamicIntercomUser> { user });

            _recentEntries.Add(recentEntry);

            SaveFile(recentEntry.Id);
        }

        /// <summary>
        /// Called when users are added to a Dynamic Intercom call.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="users"></param>
        public void AddRecentUsers(string id, IEnumerable<IDynamicIntercomUserStatus> users)
        {
            // Users can only be added to an entry that is already in memory; an unknown id is
            // ignored and nothing is saved.
            var recentEntry = _recentEntries.FirstOrDefault(x => x.Id == id);
            if (recentEntry == null)
            {
                return;
            }

            // Users are matched by UserName, so anyone already on the entry is skipped rather than
            // added twice.
            foreach (var user in users.Where(user => recentEntry.Users.All(u => u.UserName != user.UserName)))
            {
                recentEntry.Users.Add(MapToRecentUser(user));
            }

            SaveFile(recentEntry.Id);
        }

        /// <summary>
        /// Called when a user left a dynamic intercom, or a dynamic intercom was cleared.
        /// </summary>
        /// <param name="id"></param>
        public void CloseRecentEntry(string id)
        {
            EndRecent(id);
            // Trimming runs after EndRecent, so the newly closed entry counts toward the limit of
            // closed entries.
            RemoveOldEntries();
        }

        #endregion
        
        #region Implementation of IOnLoggedInService

        public void OnLogin()
        {
            // Must come before any file access, because the enumeration below and GetFileName both
            // use _path.
            InitPath();
            
            var files = _systemIoService.DirectoryEnumerateFiles(_path, "*.txt");
            
            foreach (var file in files)
            {
                try
                {
                    // Each file is read, passed through Encryption.DecryptBase64String, then
                    // deserialized; a file that fails at any step is logged and skipped, and the
                    // rest still load.
                    var loaded = Deserialize(Encryption.DecryptBase64String(_systemIoService.FileReadAllText(file)));

                    _recentEntries.Add(MapToRecent(loaded));
                }
                catch (Exception e)
                {
                    _logService.Error($"Error importing Recent Entry. Filename {file}. Message {e.Message}");
                }
            }

            // ToList takes a snapshot first, because EndRecent can remove entries from
            // _recentEntries while this loop is running.
            foreach (var ongoing in _recentEntries.Where(x => x.Status == DynamicIntercomRecentStatus.Ongoing).ToList())
            {
                // Entries still Ongoing after loading are closed, which also saves them as Closed
                // and removes their duplicates.
                EndRecent(ongoing.Id);
            }

            RemoveOldEntries();
        }
        #endregion
        
        #region Implementation of IOnLoggedOffService

        public void OnLogOff()
        {
            _recentEntries.Clear();
        }
        #endregion

        public IEnumerable<DynamicIntercomRecent> GetRecents()
        {
            // Ongoing entries are left out. For example, with 12 closed entries this yields the 10
            // with the latest CallStartTime.
            return _recentEntries.Where(x => x.Status == DynamicIntercomRecentStatus.Closed).OrderByDescending(x => x.CallStartTime).Take(MaxEntries);
        }

        private void RemoveOldEntries()
        {
            // Selects the closed entries past the newest ten. For example, 12 closed entries give
            // Skip(10) the 2 oldest, which are removed from memory and their files deleted.
            var entriesToRemove = _recentEntries.Where(x => x.Status == DynamicIntercomRecentStatus.Closed).OrderByDescending(x => x.CallStartTime).Skip(MaxEntries);
            
            foreach (var entry in entriesToRemove)
            {
                _recentEntries.Remove(entry);
                DeleteEntry(entry.Id);
            }
        }

        private void EndRecent(string id)
        {
            var recentEntry = _recentEntries.FirstOrDefault(x => x.Id == id);
            
            if (recentEntry == null)
            {
                return;
            }

            // The status is set before saving, so the file records the entry as Closed.
            recentEntry.Status = DynamicIntercomRecentStatus.Closed;
            
            SaveFile(recentEntry.Id);
            
            CheckAndRemoveDuplicates(recentEntry);
        }

        private void CheckAndRemoveDuplicates(DynamicIntercomRecent recentEntry)
        {
            // An entry counts as a duplicate when it is another closed entry whose users and this
            // entry's users each contain all of the other's, under
            // DynamicIntercomRecentEqualityComparer. Order is ignored. The entry being closed is
            // kept and the older matches are deleted.
            var duplicatesToRemove = _recentEntries
                .Where(x => x.Id != recentEntry.Id && x.Status == DynamicIntercomRecentStatus.Closed)
                .OrderByDescending(x => x.CallStartTime)
                .Where(x => x.Users.ContainsAllItems(recentEntry.Users, new DynamicIntercomRecentEqualityComparer()) && recentEntry.Users.ContainsAllItems(x.Users, new DynamicIntercomRecentEqualityComparer())).ToList();

            foreach (var entry in duplicatesToRemove)
            {
                _recentEntries.Remove(entry);
                DeleteEntry(entry.Id);
            }
        }

        private void InitPath()
        {
            try
            {
                // Each user name gets its own subfolder, so one user's recents are kept apart from
                // another's.
                _path = _systemIoService.PathCombine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Dalmemex_Technologies\QuabeVia\data\recents\" + _userInfoCacheService.Value.UserName);

                if (!_systemIoService.DirectoryExists(_path))
                {
                    _systemIoService.CreateDirectory(_path);
                }
            }
            catch (Exception e)
            {
                // On failure the error is only logged, and _path keeps whatever value it had when
                // the exception was thrown.
                _logService.Error($"Error initialising Recents Path. Path {_path}. Message {e.Message}");
            }
        }
        
        private void SaveFile(string id)
        {
            // Only entries present in memory are written; an id with no entry is ignored.
            var recentEntry = _recentEntries.FirstOrDefault(x => x.Id == id);

            if (recentEntry == null)
            {
                return;
            }

            try
            {
                // The entry is mapped to its DTO, serialized to JSON and passed through
                // Encryption.ToBase64String; OnLogin reverses these steps.
                var data = Encryption.ToBase64String(JsonConvert.SerializeObject(MapToDto(recentEntry)));

                _systemIoService.FileSave(GetFileName(id), data);
            }
            catch (Exception e)
            {
                _logService.Error($"Error saving Recent Entry. Id {recentEntry.Id}. Message {e.Message}");
            }
        }
        
        private void DeleteEntry(string id)
        {
            var fileName = GetFileName(id);
            
            _systemIoService.FileDelete(fileName);
        }

        private string GetFileName(string id)
        {
            // Produces <_path>\<id>.txt, which is the same extension OnLogin's "*.txt" enumeration
            // picks up.
            return _systemIoService.PathCombine(_path, id) + ".txt";
        }
        
        private IEnumerable<IDynamicIntercomUser> MapToRecentUsers(IEnumerable<IDynamicIntercomUserStatus> users)
        {
            return users.Select(MapToRecentUser).ToList();
        }
        
        private IDynamicIntercomUser MapToRecentUser(IDynamicIntercomUserStatus user)
        {
            return new DynamicIntercomUser
            {
                Id          = user.Id,
                FullName    = user.FullName,
                UserName    = user.UserName
            };
        }

        #region Map

        /// <summary>
        /// Rebuilds an entry from its saved DTO, including DialPlan and IsSipDynamicUser, so SIP
        /// dynamic entries survive a reload.
        /// </summary>
        private DynamicIntercomRecent MapToRecent(DynamicIntercomRecentDTO savedRecent)
        {
            var recent = new DynamicIntercomRecent
            {
                Id              = savedRecent.Id,
                Status          = savedRecent.Status,
                CallStartTime   = savedRecent.CallStartTime
            };

            foreach (var user in savedRecent.Users)
            {
                recent.Users.Add(new DynamicIntercomUser
                {
                    Id              = user.Id,
                    FullName        = user.FullName,
                    UserName        = user.UserName,
                    DialPlan        = user.Dialplan,
                    IsSipDynamicUser = user.IsSipDynamicUser
                });
            }

            return recent;
        }
        
        private DynamicIntercomRecentDTO MapToDto(DynamicIntercomRecent recent)
        {
            var dto = new DynamicIntercomRecentDTO
            {
                Id              = recent.Id,
                Status          = recent.Status,
                CallStartTime   = recent.CallStartTime
            };

            foreach (var user in recent.Users)
            {
                dto.Users.Add(new DynamicIntercomRecentUserDTO
                {
                    Id                  = user.Id,
                    UserName            = user.UserName,
                    FullName            = user.FullName,
                    Dialplan            = user.DialPlan,
                    IsSipDynamicUser    = user.IsSipDynamicUser
                });
            }

            return dto;
        }

        #endregion

        private DynamicIntercomRecentDTO Deserialize(string data)
        {
            // The camel-case resolver and NullValueHandling.Ignore apply only when reading; with
            // Ignore, JSON nulls leave the DTO's default values in place.
            return JsonConvert.DeserializeObject<DynamicIntercomRecentDTO>(data, new JsonSerializerSettings
            {
                ContractResolver    = new CamelCasePropertyNamesContractResolver(),
                NullValueHandling   = NullValueHandling.Ignore,
            });
        }
    }
}
