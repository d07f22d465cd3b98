/*
 * Tracks the user's PBX extensions and turns SIP service callbacks into extension state and into
 * this class's events. LoadExtensions builds the extension list from the extension cache. Setup
 * hooks the message-waiting and call-forward callbacks and creates the domain list and the divert
 * notice list. Register then picks a usable domain and asks the SIP service to register the
 * primary extension. Results arrive later through handlers that Register attaches; these set the
 * registered flags and raise OnRegistrationCompleted. Setup has to run before Register, UnRegister
 * and the line-update handler, since they use the objects it creates, and TearDown detaches every
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DrariRia.Dto;
using DalbeDex.Common.Components.Services.SipServices;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components.UserPreferences;
using Prism.Mvvm;
using DrameNix.Common.Events;
using DrameNix.Common.Pbx;
using DrameNix.Contracts;
using Prism.Events;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.Extension;
using C9Logging.Contracts;

namespace DalbeDex.Common.Components.Services.ExtensionServices
{
    public class ExtensionService : BindableBase, IExtensionService
    {
        #region Strings

        /// <summary>
        /// Logged for each way a divert request can fail: a null extension, no usable divert
        /// target, or a SIP call that did not return a positive value.
        /// </summary>
        private const string NoDivertExtMessage = "Divert extension failed";

        #endregion Strings

        #region Private Properties       
        
        private readonly IEventAggregator _eventAggregator;
        private readonly ILogService _logService;
        private readonly ISipService _sipService;
        private readonly ITaskFactory _taskFactory;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;

        /// <summary>
        /// Numbers of divertible lines whose reported divert address differed from their stored
        /// divert target; Setup creates it and the line-update handler only adds to it, so each
        /// notice lists every number gathered since Setup.
        /// </summary>
        private List<string> _updatedDiverts;
        /// <summary>
        /// Domains the extension can register against, plus the last one tried; created by Setup
        /// and reset when no usable domain is found or registration is undone.
        /// </summary>
        private PbxUserDomains _userDomains; 
        private ObservableCollection<IExtension> _userExtensions;

        #endregion Private Properties

        #region Constructors

        public ExtensionService(
            ILogService logService,
            ISipService sipService,
            IUserPreferenceCacheService userPreferenceCacheService,
            ITaskFactory taskFactory,
            IEventAggregator eventAggregator,
            IExtensionInfoCacheService extensionInfoCacheService)
        {
            _logService = logService;
            _sipService = sipService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _eventAggregator = eventAggregator;
            _extensionInfoCacheService = extensionInfoCacheService;
            _taskFactory = taskFactory;

            // Starts empty so lookups and handlers find nothing, rather than failing, before
            // LoadExtensions replaces it.
            _userExtensions = new ObservableCollection<IExtension>();                         
        }

        #endregion Constructors

        #region Events

        public event Action<bool> AreMessagesWaiting;

        public event Action<string, bool, int> MessageWaiting;
        
        /// <summary>
        /// Raised with a new List built from the extensions after registration succeeds or a
        /// call-forward update changes them, so receivers do not hold the live collection.
        /// </summary>
        public event Action<List<IExtension>> RegisteredExtensions;

        /// <summary> 
        /// Represents the method that will handle the registration complete of the extension.
        /// </summary> 
        public event RegisterTaskCompleted OnRegistrationCompleted;

        #endregion Events

        #region Public Properties

        public ObservableCollection<IExtension> UserExtensions
        {
            get => _userExtensions;
            // Goes through SetProperty so bindings see LoadExtensions swap in a whole new
            // collection.
            private set => SetProperty(ref _userExtensions, value);
        }

        /// <summary>
        /// A deferred query over the collection LoadExtensions created, evaluated again on each
        /// enumeration; null until LoadExtensions runs.
        /// </summary>
        public IEnumerable<IExtension> OutboundExtensions { get; private set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// A divert target must exist even to cancel a divert; when doDivert is false the request
        /// carries an empty target instead of the found number.
        /// </summary>
        public bool TryDivertExtension(string extension, bool doDivert)
        {
            if (extension == null)
            {
                _logService.Error(NoDivertExtMessage);
                return false;
            }

            var divertToNumber = GetDivertToNumber(extension);

            if (string.IsNullOrWhiteSpace(divertToNumber))
            {
                _logService.Error(NoDivertExtMessage);
                return false;
            }

            if (_sipService.DivertExtension(extension, doDivert ? divertToNumber : "") > 0)
            {
                // This doesn't actually mess with our state, the log response will tell us whether the action was taken or not
                // this is a fire and forget event.
                return true;
            }

            // Reached when the SIP call returns zero or a negative value.
            _logService.Error(NoDivertExtMessage);

            return false;
        }

        public string GetDivertToNumber(string extension)
        {
            if (extension == null)
                return null;

            // Exact ordinal match on the number string; if numbers repeat, the first match wins.
            var foundExtension = _userExtensions.FirstOrDefault(re => re.Number.Equals(extension));

            if (foundExtension == null || string.IsNullOrWhiteSpace(foundExtension.DivertTarget))
                return null;

            // Both flags must be set; a found extension with a target but IsDivertibleByYou false
            // gives null, just as a missing extension does.
            return foundExtension.IsDivertibleByYou && foundExtension.IsDivertible ? foundExtension.DivertTarget : null;
        }

        public bool HasExtensionsRegistered()
        {
            return _userExtensions.Any(e => e.IsRegistered);
        }
        
        public void LoadExtensions()
        {
            // Computed once and passed to every Extension built; true only when the cache holds
            // exactly one entry.
            var isOnlyExtension = _extensionInfoCacheService.Extensions.Count == 1;

            // Replaces the whole collection, so a reference kept to the old one no longer sees
            // changes made by the handlers.
            UserExtensions = new ObservableCollection<IExtension>(
                _extensionInfoCacheService.Extensions.Select(e => new Extension(e, isOnlyExtension)));

            OutboundExtensions = UserExtensions.Where(p => p.IsOutboundChannel);
        }

        public void Setup()
        {
            // These stay attached until TearDown, unlike the registration handlers, which Register
            // and the handlers themselves attach and detach.
            _sipService.MessageWaiting += OnMessageWaiting;
            _sipService.MessageWaitingLineNo += OnMessageWaitingLineNo;
            _sipService.CfwdExtensionLineUpdate += OnCfwdExtensionLineUpdate;

            // A new list here drops any line numbers gathered for divert notices before this
            // Setup.
            _updatedDiverts = new List<string>();

            _userDomains = new PbxUserDomains(_taskFactory, _userPreferenceCacheService);
        }

        public async Task<PbxStepRegistrationResult> Register(
                                    CancellationTokenSource cancellationTokenSource, bool doRegister)
        {
            // Detaching first means a repeated Register call leaves at most one subscription of
            // each handler; removing a handler that is not attached does nothing.
            _sipService.ExtensionRegistered -= OnExtensionRegistered;
            _sipService.ExtensionRegistrationFailed -= OnExtensionRegistrationFailed;

            var processResult = new PbxStepRegistrationResult
            {
                PbxStepResultLevel = PbxStepResultLevel.RegisterExtension
            };

            // With doRegister false and a domain already tried, no new request is sent: the
            // handlers are reattached and the earlier attempt is reported as still registering
            // against that domain.
            if (!doRegister && _userDomains.LastTriedDomain != null)
            {
                _sipService.ExtensionRegistered += OnExtensionRegistered;
                _sipService.ExtensionRegistrationFailed += OnExtensionRegistrationFailed;

                processResult.Info = $"Registering against {_userDomains.LastTriedDomain.Domain} ...";
                processResult.LastTriedDomain = _userDomains.LastTriedDomain.Domain;

                return processResult.Requested(true, "Registering");
            }

            // Cleared before the checks so a failure below leaves no earlier domain for the
            // doRegister-false path to report.
            _userDomains.LastTriedDomain = null;   

            // Only the primary extension is sent for registration, but a success marks every
            // loaded extension registered.
            var primaryExtension = UserExtensions.FirstOrDefault(e => e.IsPrimary);

            if (primaryExtension == null)
            {
                var result = processResult.Failed(PbxStepRegistrationResultCode.NoPrimaryExtension, false, nameof(Register),
                    "Registration aborted, at least one extension must be set as primary");

                result.Info = "Registration Failed, No extensions.";
                return result;
            }

            if (!_userDomains.Domains.Any())
            {
                var result = processResult.Failed(PbxStepRegistrationResultCode.NoDomains, false, nameof(Register),
                    "No domain has been setup");

                result.Info = "Registration Failed, No domains.";

                return result;
            }

            var domain = await _userDomains.GetUsableDomain(cancellationTokenSource);

            // When no usable domain is found, the domain list is reset and canTryBackup is true,
            // unlike the missing-primary and missing-domain failures above.
            if (domain == null)
            {
                _userDomains.Reset();

                return processResult.Failed(PbxStepRegistrationResultCode.NoDomainsPortsReachable, canTryBackup: true, nameof(Register),
                                                    "Couldn't get a usable domain.");
            }

            // Checked after the domain lookup; a cancellation here returns before any handler is
            // attached or any request is sent.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                return processResult.UserCanceled(nameof(Register));
            }

            // Handlers are attached before the request, so a callback raised during
            // RegisterExtension itself is still received.
            _sipService.ExtensionRegistered += OnExtensionRegistered;
            _sipService.ExtensionRegistrationFailed += OnExtensionRegistrationFailed;

            // Stored so a later failure callback can mark this domain failed and a later Register
            // with doRegister false can report it.
            _userDomains.LastTriedDomain = domain;

            _sipService.RegisterExtension(primaryExtension.Number, domain.Domain);

            processResult.Info = $"Registering against {domain.Domain} ...";
            processResult.LastTriedDomain = domain.Domain;

            // Requested only means the request went out; the outcome comes through
            // OnExtensionRegistered or OnExtensionRegistrationFailed.
            return processResult.Requested(true, "Registering");
        }

        /// <summary>
        /// The SIP unregister goes out only when tearDown is true and an extension is loaded, using
        /// the first loaded extension; clearing the flags, resetting the domains and publishing
        /// Unregistered happen either way.
        /// </summary>
        public void UnRegister(bool tearDown)
        {           
            _sipService.ExtensionRegistrationFailed -= OnExtensionRegistrationFailed;

            var primaryExtension = _userExtensions.FirstOrDefault();

            if (primaryExtension != null & tearDown)
            {
                _userDomains.LastTriedDomain = null;
                _sipService.UnregisterExtension(primaryExtension.Number);
            }

            foreach (var extension in _userExtensions)
                extension.IsRegistered = false;

            _userDomains.Reset();

            _eventAggregator.GetEvent<PbxRegistrationComplete>().Publish(
                new RegistrationStatusInfo
                {
                    RegistrationStatusLevel = RegistrationStatusLevel.Unregistered,
                    Message = $"Unregistered Extensions"
                });
        }

        #endregion Public Methods

        #region Event Handlers

        /// <summary>
        /// Updates the matching extension if one is loaded, but raises MessageWaiting for any
        /// number, then recomputes the voicemail summary.
        /// </summary>
        void OnMessageWaiting(string extension, bool messageWaiting, int newMessages)
        {
            var foundExtension = _userExtensions.FirstOrDefault(ue => ue.Number.Equals(extension));

            if (foundExtension != null)
                foundExtension.IsMessageWaiting = messageWaiting;

            MessageWaiting?.Invoke(extension, messageWaiting, newMessages);

            // True when at least one voicemail extension still has a message waiting, not just the
            // one updated.
            AreMessagesWaiting?.Invoke(_userExtensions.Any(ue => ue.IsVoiceMail && ue.IsMessageWaiting));
        }

        void OnMessageWaitingLineNo(string lineNo, bool messageWaiting, int newMessages)
        {
            int lineIndex;
            
            // Line numbers are 1-based positions in the loaded list: "2" selects the second
            // extension, while "0", a number above the count, or non-numeric text is ignored
            // without raising any event.
            if (int.TryParse(lineNo, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.CurrentCulture, out lineIndex)
                && lineIndex > 0 && lineIndex <= _userExtensions.Count)
            {                
                var foundExtension = _userExtensions[lineIndex - 1];

                foundExtension.IsMessageWaiting = messageWaiting;

                MessageWaiting?.Invoke(foundExtension.Number, messageWaiting, newMessages);

                AreMessagesWaiting?.Invoke(_userExtensions.Any(ue => ue.IsVoiceMail && ue.IsMessageWaiting));
            }
        }

        void OnCfwdExtensionLineUpdate(string extension, string address, string linenum)
        {         
            if (!_userExtensions.Any() || extension == null || address == null || linenum == null)
            {
                return;
            }

            // The allExtensions marker clears the message, divert and diverting flags on every
            // line and reports the list, then stops before any single-line handling.
            if (extension.Equals("allExtensions"))
            {
                foreach (var ext in _userExtensions)
                {
                    ext.IsMessageWaiting = false;
                    ext.IsDiverted = false;
                    ext.IsDiverting = false;
                }

                RegisteredExtensions?.Invoke(_userExtensions.ToList());

                return;
            }

            IExtension foundExtension = null;

            if (extension.Equals("byLineNo"))
            {
                int lineIndex;
                // Same 1-based line mapping as the message-waiting handler; this overload parses
                // with the current culture.
                if (int.TryParse(linenum, out lineIndex) && lineIndex > 0 && lineIndex <= _userExtensions.Count)
                {
                    foundExtension = _userExtensions[lineIndex - 1];

                    // A line is noted when the reported address differs from its stored divert
                    // target and the user may divert it.
                    if (address != foundExtension.DivertTarget && foundExtension.IsDivertibleByYou)
                    {
                        _updatedDiverts.Add(foundExtension.Number);
                    }

                    // Published whenever the list is non-empty, so earlier numbers are repeated
                    // even when this update added none.
                    if (_updatedDiverts.Count > 0)
                    {
                        _eventAggregator.GetEvent<PbxRegistrationComplete>().Publish(
                            new RegistrationStatusInfo
                            {
                                RegistrationStatusLevel = RegistrationStatusLevel.Registered,
                                Message = $"Please note line(s) {string.Join(", ", _updatedDiverts.ToArray())} divert target has been updated by your" +
                                          " administrator for this change to be utilized please cycle through the divert status for this update to take effect."
                            });
                    }
                }
            }
            else
            {
                foundExtension = _userExtensions.FirstOrDefault(re => re.Number.Equals(extension));
            }

            // An unknown number or an out-of-range line stops here without raising
            // RegisteredExtensions.
            if (foundExtension == null) return;

            foundExtension.IsDiverting = false;
            // A null or empty address means no divert is active, and any other address marks the
            // line diverted; the pending diverting flag is cleared in both cases.
            foundExtension.IsDiverted = !string.IsNullOrEmpty(address);

            RegisteredExtensions?.Invoke(_userExtensions.ToList());
        }

        void OnExtensionRegistered(string extension)
        {
            // Detaches itself so only the first success after each Register is handled; the
            // failure handler stays attached.
            _sipService.ExtensionRegistered -= OnExtensionRegistered;

            // Every loaded extension is marked registered, not only the one reported.
            foreach (var ext in _userExtensions)
            {
                ext.IsRegistered = true;
            }
            
            _logService.Info($"Extension Registered via {extension}");
            
            RegisteredExtensions?.Invoke(UserExtensions.ToList());
            OnRegistrationCompleted?.Invoke(true);
        }

        void OnExtensionRegistrationFailed(string extension)
        {
            // Marks the domain used by the last attempt as failed before reporting the result.
            if (_userDomains.LastTriedDomain != null)
            {
                _userDomains.LastTriedDomain.Failed = true;
            }

            // Completion is reported as false whether or not the number matches a loaded
            // extension; only the logged message differs.
            var foundExtension = _userExtensions.FirstOrDefault(ext => ext.Number.Equals(extension));
            if (foundExtension == null)
            {
                OnRegistrationCompleted?.Invoke(false);
                _logService.Error("No available extension(s)");
                return;
            }

            OnRegistrationCompleted?.Invoke(false);
            _logService.Error("Registration of extension(s) failed.");           
        }

        #endregion Event Handlers

        #region IDisposable

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void Dispose()
        {
            TearDown();
        }

        /// <summary>
        /// Dispose just calls this; removing handlers that are already detached has no effect.
        /// </summary>
        public void TearDown()
        {
            if (_sipService == null)
            {
                return;
            }

            _userDomains.Dispose();
            _sipService.MessageWaiting -= OnMessageWaiting;
            _sipService.MessageWaitingLineNo -= OnMessageWaitingLineNo;
            _sipService.CfwdExtensionLineUpdate -= OnCfwdExtensionLineUpdate;
            _sipService.ExtensionRegistered -= OnExtensionRegistered;
            _sipService.ExtensionRegistrationFailed -= OnExtensionRegistrationFailed;
        }

        #endregion
    }
}
