/*
 * Keeps the logged-in user's history of dynamic intercom calls in memory and mirrors each entry as
 * an encrypted JSON file named after its id in a per-user folder under local application data.
 * OnLogin sets that folder path, loads every saved file, marks entries left Ongoing as Finished
 * and trims the history. Creating or extending an entry saves it. Closing an entry marks it
 * Finished, removes finished entries with the same set of users, and keeps only the newest
 * finished ones. OnLogOff clears memory but leaves the files.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Crypto;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.Extensions;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Services.UserService;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9CallTypes.Intercom.Services
{
	public class DynamicIntercomRecentsService : IDynamicIntercomRecentsService
	{
		private readonly ILogService _logService;
		private readonly ISystemIOService _systemIoService;
		private readonly IUserInfoCacheService _userInfoCacheService;
		private string _path;
		/// <summary>
		/// Caps both what GetRecents returns and how many finished entries are kept; ongoing
		/// entries are not counted.
		/// </summary>
		private const int MaxEntries = 10;
		private readonly ICollection<DynamicIntercomRecent> _recentEntries;

		public DynamicIntercomRecentsService(
			ILogService logService,
			ISystemIOService systemIoService,
			IUserInfoCacheService userInfoCacheService)
		{
			_logService = logService;
			_systemIoService = systemIoService;
			_userInfoCacheService = userInfoCacheService;
			_recentEntries = new List<DynamicIntercomRecent>();
		}

		/// <summary>
		/// A known id is reused rather than added again: its status goes back to Ongoing and its
		/// user list is kept, so the users argument is not applied in that case.
		/// </summary>
		public void CreateRecentEntry(string id, IEnumerable<IDynamicIntercomUserStatus> users)
		{
			var duplicate = _recentEntries.FirstOrDefault(x => x.Id == id);
			if (duplicate != null)
			{
				_logService.Info($"Restated Dynamic Intercom {id}");
				duplicate.Status = DynamicIntercomRecentStatus.Ongoing;
				SaveFile(duplicate.Id);
				return;
			}
			var newRecent = new DynamicIntercomRecent(id, MapToRecentUsers(users));
			_recentEntries.Add(newRecent);
			SaveFile(newRecent.Id);
		}

		/// <summary>
		/// Does not look for an existing entry with this id; the single user keeps its dial plan
		/// and is flagged as a SIP dynamic user.
		/// </summary>
		public void CreateSipDynamicEntry(string id, string userName, string fullName, string dialplan)
		{
			var user = new DynamicIntercomUser() { UserName = userName, FullName = fullName, DialPlan = dialplan, IsSipDynamicUser = true };
			var newRecent = new DynamicIntercomRecent(id, new List<IDynamicIntercomUser> { user });
			_recentEntries.Add(newRecent);
			SaveFile(newRecent.Id);
		}

		/// <summary>
		/// Users are matched by UserName, so adding [a, b] to an entry holding [a] appends only b.
		/// An unknown id changes and saves nothing.
		/// </summary>
		public void AddRecentUsers(string id, IEnumerable<IDynamicIntercomUserStatus> users)
		{
			var recent = _recentEntries.FirstOrDefault(x => x.Id == id);
			if (recent == null)
			{
				return;
			}
			foreach (IDynamicIntercomUserStatus user in users)
			{
				if (recent.Users.All(u => u.UserName != user.UserName))
				{
					recent.Users.Add(MapToRecentUser(user));
				}
			}
			SaveFile(recent.Id);
		}

		/// <summary>
		/// EndRecent must run first, because RemoveOldEntries only counts entries already marked
		/// Finished.
		/// </summary>
		public void CloseRecentEntry(string id)
		{
			EndRecent(id);
			RemoveOldEntries();
		}

		public void OnLogin()
		{
			InitPath();
			// A file that fails to read, decrypt or parse is logged and skipped, so the remaining
			// files still load.
			var files = _systemIoService.DirectoryEnumerateFiles(_path, "*.txt");
			foreach (string file in files)
			{
				try
				{
					string fileContents = _systemIoService.FileReadAllText(file);
					string decorded = Encryption.DecryptBase64String(fileContents, $"At DICM service at file {file}");
					DynamicIntercomRecentDTO data = Deserialize(decorded);
					_recentEntries.Add(MapToRecent(data));
				} catch (Exception e)
				{
					_logService.Error($"Error importing Recent Entry. Filename {file}. Message {e.Message}");
				}
			}
			// End of session, all ongoing calls are marked Finished
			foreach (DynamicIntercomRecent recent in _recentEntries.Where(x => x.Status == DynamicIntercomRecentStatus.Ongoing).ToList())
			{
				// The ongoing entries are copied with ToList first, because EndRecent can remove
				// entries from _recentEntries while duplicates are cleared.
				EndRecent(recent.Id);
			}
			// Recents may exceed max count in maxEntries, remove excess files to keep recents at that count
			RemoveOldEntries();
		}

		public void OnLogOff()
		{
			// Files on disk stay and are read again by the next OnLogin.
			_recentEntries.Clear();
		}

		public IEnumerable<DynamicIntercomRecent> GetRecents()
		{
			// Newest CallStartTime first, at most MaxEntries entries.
			return _recentEntries
				.Where(x => x.Status == DynamicIntercomRecentStatus.Finished)
				.OrderByDescending(x => x.CallStartTime)
				.Take(MaxEntries);
		}

		private void RemoveOldEntries()
		{
			// OrderByDescending buffers the filtered entries when the loop starts, so removing
			// from the list inside the loop does not disturb the enumeration. For example, with 12
			// finished entries the two with the oldest CallStartTime are removed and their files
			// deleted.
			var orderByDescending = _recentEntries.Where(x => x.Status == DynamicIntercomRecentStatus.Finished).OrderByDescending(x => x.CallStartTime);
			var skipping = orderByDescending.Skip(MaxEntries);

			foreach (DynamicIntercomRecent entry in skipping)
			{
				_recentEntries.Remove(entry);
				// Delete Oldest recent entry
				DeleteEntry(entry.Id);
			}
		}

		/// <summary>
		/// An unknown id is ignored; the Finished status is saved before duplicates are removed.
		/// </summary>
		private void EndRecent(string id)
		{
			var recent = _recentEntries.FirstOrDefault(x => x.Id == id);
			if (recent == null)
			{
				return;
			}
			recent.Status = DynamicIntercomRecentStatus.Finished;
			SaveFile(recent.Id);
			CheckAndRemoveDuplicates(recent);
		}

		private void CheckAndRemoveDuplicates(DynamicIntercomRecent recentEntry)
		{
			// Entries are duplicates when each user list contains every user of the other under
			// DynamicIntercomRecentEqualityComparer, so order does not matter. Every other
			// finished entry with the same users is removed whatever its start time, and only the
			// entry just ended survives.
			var finishedRecents = _recentEntries.Where(x => x.Id != recentEntry.Id && x.Status == DynamicIntercomRecentStatus.Finished)
				.OrderByDescending(x => x.CallStartTime).ToList()
				.Where(x => x.Users.ContainsAllItems(recentEntry.Users, new DynamicIntercomRecentEqualityComparer())
					&& recentEntry.Users.ContainsAllItems(x.Users, new DynamicIntercomRecentEqualityComparer()));
			foreach (DynamicIntercomRecent recent in finishedRecents)
			{
				_recentEntries.Remove(recent);
				DeleteEntry(recent.Id);
			}
		}

		private void InitPath()
		{
			try
			{
				// The folder is named after the cached user's name; any failure is logged and not
				// rethrown.
				_path = _systemIoService.PathCombine(
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				$"Dalmemex_Technologies\\QuabeVia\\data\\recents\\{_userInfoCacheService.Value.UserName}");
				if (!_systemIoService.DirectoryExists(_path))
				{
					_systemIoService.CreateDirectory(_path);
				}
			} catch (Exception e)
			{
				_logService.Error($"Error initialising Recents Path. Path {_path}. Message {e.Message}");
			}
		}

		/// <summary>
		/// The entry is looked up by id, so an id not in memory writes nothing. The DTO is
		/// serialised to JSON and passed through Encryption.ToBase64String, the counterpart of the
		/// DecryptBase64String call in OnLogin. Errors are logged and not rethrown.
		/// </summary>
		private void SaveFile(string id)
		{
			var recent = _recentEntries.FirstOrDefault(x => x.Id == id);
			if (recent == null)
			{
				return;
			}
			try
			{
				var serialized = JsonConvert.SerializeObject(MapToDto(recent));
				var recentEntity = Encryption.ToBase64String(serialized, $"At DICM service saving file with id {id}");
				_systemIoService.FileSave(GetFileName(id), recentEntity);
			} catch (Exception e)
			{
				_logService.Error($"Error saving Recent Entry. Id {recent.Id}. Message {e.Message}");
			}
		}

		private void DeleteEntry(string id)
		{
			string filename = GetFileName(id);
			// There is no try/catch here, so anything FileDelete throws reaches the caller.
			_systemIoService.FileDelete(filename);
		}

		private string GetFileName(string id)
		{
			// The id plus ".txt" inside the recents folder, which is what the "*.txt" filter in
			// OnLogin picks up.
			return _systemIoService.PathCombine(_path, id) + ".txt";
		}

		private IEnumerable<IDynamicIntercomUser> MapToRecentUsers(IEnumerable<IDynamicIntercomUserStatus> users)
		{
			// ToList materialises the users, so the entry holds a fixed list.
			return users.Select(MapToRecentUser).ToList();
		}

		/// <summary>
		/// DialPlan and IsSipDynamicUser are not set here and keep their defaults.
		/// </summary>
		private IDynamicIntercomUser MapToRecentUser(IDynamicIntercomUserStatus user)
		{
			return new DynamicIntercomUser()
			{
				Id = user.Id,
				FullName = user.FullName,
				UserName = user.UserName
			};
		}

		/// <summary>
		/// Copies every stored user field, including DialPlan and the SIP flag, reversing MapToDto.
		/// </summary>
		private DynamicIntercomRecent MapToRecent(DynamicIntercomRecentDTO savedRecent)
		{
			var recent = new DynamicIntercomRecent()
			{
				Id = savedRecent.Id,
				Status = savedRecent.Status,
				CallStartTime = savedRecent.CallStartTime
			};
			foreach (DynamicIntercomRecentUserDTO user in savedRecent.Users)
			{
				recent.Users.Add(new DynamicIntercomUser()
				{
					Id = user.Id,
					FullName = user.FullName,
					UserName = user.UserName,
					DialPlan = user.Dialplan,
					IsSipDynamicUser = user.IsSipDynamicUser
				});
			}
			return recent;
		}

		private DynamicIntercomRecentDTO MapToDto(DynamicIntercomRecent recent)
		{
			var dto = new DynamicIntercomRecentDTO()
			{
				Id = recent.Id,
				Status = recent.Status,
				CallStartTime = recent.CallStartTime
			};
			foreach (IDynamicIntercomUser user in recent.Users)
			{
				dto.Users.Add(new DynamicIntercomRecentUserDTO()
				{
					Id = user.Id,
					UserName = user.UserName,
					FullName = user.FullName,
					Dialplan = user.DialPlan,
					IsSipDynamicUser = user.IsSipDynamicUser
				});
			}
			return dto;
		}

		private DynamicIntercomRecentDTO Deserialize(string data)
		{
			// Reads with camel-case property names while SaveFile writes with default settings;
			// null values in the JSON are skipped, so the DTO keeps its defaults for them.
			return JsonConvert.DeserializeObject<DynamicIntercomRecentDTO>(data, new JsonSerializerSettings
			{
				ContractResolver = new CamelCasePropertyNamesContractResolver(),
				NullValueHandling = NullValueHandling.Ignore
			});
		}
	}
}
