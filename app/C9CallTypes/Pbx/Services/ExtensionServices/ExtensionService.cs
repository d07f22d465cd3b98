/*
 * Keeps the user's extensions in a list, registers the primary one with the pbx through the sip
 * service, and tracks each extension's divert, message waiting and registration flags from sip
 * callbacks. LoadExtensions fills the list from the extension info cache. Setup attaches the
 * message waiting and divert handlers and creates the domain helper, which Register, UnRegister
 * and TearDown all use. Register picks a usable domain and sends the request; the outcome arrives
 * later in OnExtensionRegistered or OnExtensionRegistrationFailed, which update the last tried
 * domain's status and raise this class's events.
 */
#pragma warning disable SA1516

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Events;
using C9CallTypes.Pbx.Services.ExtensionServices.Models;
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using Prism.Events;
using Prism.Mvvm;

#pragma warning restore SA1516

#pragma warning disable SA1503,SA1649,SA1400,SA1601,CA1815,CA1720,CA1508

namespace C9CallTypes.Pbx.Services.ExtensionServices
{
    /// <summary>
    /// Registers the user's extensions with the pbx and keeps their divert and message waiting states up to date
    /// </summary>
    public class ExtensionService : BindableBase, IExtensionService
    {
        /// <summary>
        /// Shared message for every divert failure log entry; the logged properties tell the cases
        /// apart, and connectionId holds the sip result only when the sip call itself failed.
        /// </summary>
        private const string NoDivertExtMessage = "Divert extension failed";

        private readonly IEventAggregator _eventAggregator;
        private readonly ILogService _logService;
        private readonly ISipService _sipService;
        private readonly ITaskFactory _taskFactory;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;
        /// <summary>
        /// Numbers of lines whose divert target changed on a line this user may divert; created by
        /// Setup and only ever added to, so each warning lists every number collected since then,
        /// repeats included.
        /// </summary>
        private List<string> _updatedDiverts;
        /// <summary>
        /// Domain helper created in Setup; its LastTriedDomain links a registration request to the
        /// callbacks that report its outcome.
        /// </summary>
        private PbxUserDomains _userDomains;
        private ObservableCollection<IExtension> _userExtensions;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensionService"/> class.
        /// </summary>
        /// <param name="logService">
        /// The log Service.
        /// </param>
        /// <param name="sipService">
        /// The sip Service.
        /// </param>
        /// <param name="userPreferenceCacheService">
        /// The user Preference Cache Service.
        /// </param>
        /// <param name="taskFactory">
        /// The task Factory.
        /// </param>
        /// <param name="eventAggregator">
        /// Intance of IEventAggregator
        /// </param>
        /// <param name="extensionInfoCacheService">
        /// Instance of the IExtensionInfoCacheService
        /// </param>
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
            _userExtensions = new ObservableCollection<IExtension>();
        }

        /// <summary>
        /// Messages are waiting is triggered by the client when it is connected to the pbx server and gets any messages waiting updates
        /// </summary>
        public event Action<bool> AreMessagesWaiting;

        /// <summary>
        /// OnMessageWaiting is triggered by the client when it is connected to the pbx server and gets any messages waiting updates
        /// </summary>
        public event Action<string, bool, int> MessageWaiting;

        /// <summary>
        /// OnRegister gets triggered when an extension or extensions have finished registering
        /// Params
        ///     - Extension:    The registered extension
        /// </summary>
        public event Action<List<IExtension>> RegisteredExtensions;

        /// <summary>
        /// OnRegisterComplete gets triggered when an extension or extensions have finished registering
        /// Params
        ///     - bool          True if found at least 1 successful registered extension false if all failed
        /// </summary>
        public event RegisterTaskCompleted OnRegistrationCompleted;

        public ObservableCollection<IExtension> UserExtensions
        {
            get => _userExtensions;
            // Setting through SetProperty raises change notification, so when LoadExtensions
            // replaces the whole collection, bindings see the new one.
            private set => SetProperty(ref _userExtensions, value);
        }

        /// <summary>
        /// UserOutboundChannels which are for CSS or CAs
        /// </summary>
        public IEnumerable<IExtension> OutboundExtensions { get; private set; }

        /// <summary>
        /// Triggers the Sip service to divert an extension
        /// </summary>
        /// <param name="extension">
        /// The extension to divert
        /// </param>
        /// <param name="doDivert">
        /// True to divert, false to stop divert
        /// </param>
        /// <returns>
        /// Returns true if the request made to divert the given extension is successful
        /// </returns>
        public bool TryDivertExtension(string extension, bool doDivert)
        {
            // A null number fails at once with a log entry, before any lookup.
            if (extension == null)
            {
                new LogEventBuilder(_logService).Message(NoDivertExtMessage)
                    .Property("extension", extension ?? "null")
                    .Property("divert", doDivert.ToString())
                    .Property("divertAddress", "null")
                    .Property("connectionId", "null").Error();
                return false;
            }

            // A target is needed even to stop a divert; without one the request fails before it
            // reaches the sip service.
            var divertToNumber = GetDivertToNumber(extension);
            if (string.IsNullOrWhiteSpace(divertToNumber))
            {
                new LogEventBuilder(_logService).Message(NoDivertExtMessage)
                    .Property("extension", extension)
                    .Property("divert", doDivert.ToString())
                    .Property("divertAddress", divertToNumber)
                    .Property("connectionId", "null").Error();
                return false;
            }

            // Stopping a divert sends an empty target; a result above zero counts as success, and
            // zero or below is logged as the connection id.
            var result = _sipService.DivertExtension(extension, doDivert ? divertToNumber : string.Empty);
            if (result > 0)
            {
                return true;
            }

            new LogEventBuilder(_logService).Message(NoDivertExtMessage)
                .Property("extension", extension)
                .Property("divert", doDivert.ToString())
                .Property("divertAddress", divertToNumber)
                .Property("connectionId", result.ToString()).Error();
            return false;
        }

        /// <summary>
        /// Get Divert to number if allowed
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        public string GetDivertToNumber(string extension)
        {
            if (extension == null)
            {
                return null;
            }

            // Matching uses string.Equals, which is ordinal and case sensitive; an unknown number
            // or a blank target yields null.
            var ext = _userExtensions.FirstOrDefault(re => re.Number.Equals(extension));
            if (ext == null || string.IsNullOrWhiteSpace(ext.DivertTarget))
            {
                return null;
            }

            // Both flags must hold. For example, a target of 5000 on an extension that is
            // divertible in general but not by this user gives null.
            if (ext.IsDivertibleByYou && ext.IsDivertible)
            {
                return ext.DivertTarget;
            }

            return null;
        }

        /// <summary>
        /// Have any extensions registered already
        /// </summary>
        /// <returns></returns>
        public bool HasExtensionsRegistered()
        {
            // True once any extension has IsRegistered; OnExtensionRegistered sets it on all
            // extensions and UnRegister clears it on all.
            return _userExtensions.Any(e => e.IsRegistered);
        }

        /// <summary>
        /// Just re-loads the extensions Observable Collection with data from the extension info cache service
        /// </summary>
        public void LoadExtensions()
        {
            // Every extension is built with the same flag, which is true only when the cache holds
            // exactly one extension.
            var isOnlyExtension = _extensionInfoCacheService.Extensions.Count == 1;
            UserExtensions = new ObservableCollection<IExtension>(
                _extensionInfoCacheService.Extensions.Select(e => new Extension(e, isOnlyExtension)));
            // Where is deferred, so OutboundExtensions filters the collection made here each time
            // it is enumerated; a later LoadExtensions reassigns it to follow the new collection.
            OutboundExtensions = UserExtensions.Where(p => p.IsOutboundChannel);
        }

        /// <summary>
        /// Setup the instance ready to register
        /// </summary>
        public void Setup()
        {
            // Handlers are attached here rather than in the constructor; Setup must run before
            // Register, UnRegister or TearDown, because they use the helper created below.
            _sipService.MessageWaiting += OnMessageWaiting;
            _sipService.MessageWaitingLineNo += OnMessageWaitingLineNo;
            _sipService.CfwdExtensionLineUpdate += OnCfwdExtensionLineUpdate;
            _updatedDiverts = new List<string>();
            _userDomains = new PbxUserDomains(_taskFactory, _userPreferenceCacheService);
        }

        /// <summary>
        /// Register extensions
        /// </summary>
        /// <param name="cancellationTokenSource">
        /// Manually cancel the registration process
        /// </param>
        /// <param name="doRegister">
        /// To initiate a new register or only to check registration
        /// </param>
        /// <returns>
        /// Result of the pbx extension registration process
        /// </returns>
        public async Task<IPbxStepRegistrationResult> Register(
            CancellationTokenSource cancellationTokenSource,
            bool doRegister)
        {
            // Handlers are detached first so repeated calls never leave them attached twice; each
            // path below reattaches them only when a request is sent or is still outstanding.
            _sipService.ExtensionRegistered -= OnExtensionRegistered;
            _sipService.ExtensionRegistrationFailed -= OnExtensionRegistrationFailed;
            var processResult = new PbxStepRegistrationResult();
            processResult.PbxStepResultLevel = PbxStepResultLevel.InProgress;

            // With doRegister false and a previous attempt on record, only the handlers are
            // reattached and no new request is sent, so the pending outcome of that attempt is
            // still received.
            if (!doRegister && _userDomains.LastTriedDomain != null)
            {
                // Resume and don't re-register
                _sipService.ExtensionRegistered += OnExtensionRegistered;
                _sipService.ExtensionRegistrationFailed += OnExtensionRegistrationFailed;
                processResult.Info = $"Registering against {_userDomains.LastTriedDomain.Domain} ...";
                processResult.LastTriedDomain = _userDomains.LastTriedDomain.Domain;
                return processResult.Requested(true, "Registering");
            }

            // Forgetting the previous domain here means any early failure below leaves none on
            // record, so a later call with doRegister false starts a fresh registration instead of
            // resuming.
            _userDomains.LastTriedDomain = null;

            // Only the extension marked primary is sent to the sip service; the others are flagged
            // as registered by OnExtensionRegistered.
            var primaryExtension = UserExtensions.FirstOrDefault(e => e.IsPrimary);
            if (primaryExtension == null)
            {
                var primaryExtensionNotFoundResult = processResult.Failed(
                    PbxStepRegistrationResultCode.RegistrationConfigureSettingsNotFound,
                    false,
                    nameof(Register),
                    "Registration aborted, at least one extension must be set as primary");
                primaryExtensionNotFoundResult.Info = "Registration Failed, No extensions.";
                return primaryExtensionNotFoundResult;
            }

            if (!_userDomains.Domains.Any())
            {
                var genericNoDomainResult = processResult.Failed(
                    PbxStepRegistrationResultCode.RegistrationConfigureNoDomainsAvailable,
                    false,
                    nameof(Register),
                    "No domain has been setup");
                genericNoDomainResult.Info = "Registration Failed, No domains.";
                return genericNoDomainResult;
            }

            // A null result resets the helper and fails. Cancellation is checked after the await
            // because it may be requested while the domain is sought; it returns before any
            // handler is attached or request sent.
            PbxDomain usablePbxDomain = await _userDomains.GetUsableDomain(cancellationTokenSource);
            if (usablePbxDomain == null)
            {
                _userDomains.Reset();
                return processResult.Failed(
                    PbxStepRegistrationResultCode.CouldNotFindDomain,
                    true,
                    nameof(Register),
                    "Couldn't get a usable domain.");
            }

            if (cancellationTokenSource.IsCancellationRequested)
            {
                return processResult.UserCanceled(nameof(Register));
            }

            // Handlers and LastTriedDomain are set before the request so that an outcome raised
            // during or after RegisterExtension finds them; both handlers read that domain.
            _sipService.ExtensionRegistered += OnExtensionRegistered;
            _sipService.ExtensionRegistrationFailed += OnExtensionRegistrationFailed;
            _userDomains.LastTriedDomain = usablePbxDomain;

            _sipService.RegisterExtension(primaryExtension.Number, usablePbxDomain.Domain);
            processResult.Info = $"Registering against {usablePbxDomain.Domain} ...";
            processResult.LastTriedDomain = usablePbxDomain.Domain;

            return processResult.Requested(true, "Registering");
        }

        /// <summary>
        /// All UnRegister extensions
        /// </summary>
        /// <param name="tearDown">
        /// True will tear down the sip client, false will just unregister all extension
        /// </param>
        public void UnRegister(bool tearDown)
        {
            // Registration handlers are detached first, so an outcome that arrives for the dropped
            // request no longer changes state.
            _sipService.ExtensionRegistered -= OnExtensionRegistered;
            _sipService.ExtensionRegistrationFailed -= OnExtensionRegistrationFailed;
            // This is the first extension in the list, not the one marked primary. The sip
            // unregister is sent only on tear down, while every extension's flag is cleared in
            // both cases.
            var primaryExtension = _userExtensions.FirstOrDefault();

            if (primaryExtension != null && tearDown)
            {
                _userDomains.LastTriedDomain = null;
                _sipService.UnregisterExtension(primaryExtension.Number);
            }

            foreach (var ext in _userExtensions)
            {
                ext.IsRegistered = false;
            }

            _userDomains.Reset();
            // An informational status is published whether or not anything was sent to the sip
            // service.
            _eventAggregator.GetEvent<PbxRegistrationComplete>().Publish(new RegistrationStatusInfo
            {
                RegistrationStatusLevel = Contracts.Services.PbxServices.RegistrationStatusLevel.Informational,
                Message = "Unregistered Extensions"
            });
        }

        /// <summary>
        /// The forwarded event is raised even for a number not in the list. AreMessagesWaiting
        /// reports true while any voicemail extension has a message; a message on a non voicemail
        /// line alone gives false.
        /// </summary>
        private void OnMessageWaiting(string extension, bool messageWaiting, int newMessages)
        {
            var userExtension = _userExtensions.FirstOrDefault(ue => ue.Number.Equals(extension));
            if (userExtension != null)
            {
                userExtension.IsMessageWaiting = messageWaiting;
            }

            MessageWaiting?.Invoke(extension, messageWaiting, newMessages);
            AreMessagesWaiting?.Invoke(_userExtensions.Any(ue => ue.IsVoiceMail && ue.IsMessageWaiting));
        }

        private void OnMessageWaitingLineNo(string lineNo, bool messageWaiting, int newMessages)
        {
            // Line numbers are 1 based and parsed with the current culture: "2" maps to the second
            // extension, while "0", a number past the end of the list, or text is ignored.
            if (int.TryParse(lineNo, NumberStyles.Integer, CultureInfo.CurrentCulture, out var ln) && ln > 0 && ln <= _userExtensions.Count)
            {
                var extension = _userExtensions[ln - 1];
                extension.IsMessageWaiting = messageWaiting;
                MessageWaiting?.Invoke(extension.Number, messageWaiting, newMessages);
                AreMessagesWaiting?.Invoke(_userExtensions.Any(ue => ue.IsVoiceMail && ue.IsMessageWaiting));
            }
        }

        private void OnCfwdExtensionLineUpdate(string extension, string address, string linenum)
        {
            // Updates are ignored until extensions are loaded, or when any argument is null.
            if (!_userExtensions.Any() || extension == null || address == null || linenum == null)
            {
                return;
            }

            // The allExtensions value clears the message waiting, diverted and diverting flags on
            // every extension and reports the whole list, without reading address or linenum.
            if (extension.Equals("allExtensions"))
            {
                // Boot strap - stop spinners - clear all divert states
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
                // In the byLineNo case linenum is 1 based and parsed without a culture; an out of
                // range line leaves foundExtension null, and the update is dropped.
                if (int.TryParse(linenum, out var ln) && ln > 0 && ln <= _userExtensions.Count)
                {
                    foundExtension = _userExtensions[ln - 1];
                }

                if (foundExtension != null)
                {
                    // A reported address that differs from the stored target, on a line this user
                    // may divert, is recorded; the stored target itself is not changed here.
                    if (address != foundExtension.DivertTarget && foundExtension.IsDivertibleByYou)
                    {
                        _updatedDiverts.Add(foundExtension.Number);
                    }

                    // Once any number is recorded, every later byLineNo update for a found line
                    // publishes the warning again with all recorded numbers.
                    if (_updatedDiverts.Count > 0)
                    {
                        // publish divert
                        _eventAggregator.GetEvent<PbxRegistrationComplete>().Publish(new RegistrationStatusInfo
                        {
                            RegistrationStatusLevel = Contracts.Services.PbxServices.RegistrationStatusLevel.Warning,
                            Message = $"Please note line(s) {string.Join(", ", _updatedDiverts.ToArray())} divert target has been updated by your administrator" +
                                      $" for this change to be utilized please cycle through the divert status for this update to take effect."
                        });
                    }
                }
            }
            else
            {
                // Any other value is treated as an extension number and matched exactly against
                // the list.
                foundExtension = _userExtensions.FirstOrDefault(re => re.Number.Equals(extension));
            }

            if (foundExtension == null)
            {
                return;
            }

            foundExtension.IsDiverting = false;
            // An empty address means no divert: "" clears IsDiverted and "5000" sets it, and
            // IsDiverting is cleared either way.
            foundExtension.IsDiverted = !string.IsNullOrEmpty(address);
            RegisteredExtensions?.Invoke(_userExtensions.ToList());
        }

        private void OnExtensionRegistered(string extension)
        {
            // Only this handler detaches itself, so success is reported once per request, while
            // failures keep arriving until Register, UnRegister or TearDown detaches that handler.
            _sipService.ExtensionRegistered -= OnExtensionRegistered;

            // Register set LastTriedDomain before the request; success marks it connected and
            // flags every extension as registered, not only the primary one.
            _userDomains.LastTriedDomain.Status = PbxDomainStatus.Connected;
            foreach (var ext in _userExtensions)
            {
                ext.IsRegistered = true;
            }

            new LogEventBuilder(_logService).Message("Extension Registered").Property("extension", extension)
                .Property("domain", _userDomains.LastTriedDomain?.Domain ?? "null")
                .Property("failed", _userDomains.LastTriedDomain?.Failed.ToString() ?? "null").Info();
            RegisteredExtensions?.Invoke(UserExtensions.ToList());
            OnRegistrationCompleted?.Invoke(true);
        }

        private void OnExtensionRegistrationFailed(string extension)
        {
            // Failed is set before any other check, so the domain is marked even when the
            // extension is unknown.
            if (_userDomains.LastTriedDomain != null)
            {
                _userDomains.LastTriedDomain.Failed = true;
            }

            // Listeners are told of the failure in both branches; an unknown number is only logged
            // and leaves the domain status as it is.
            if (_userExtensions.FirstOrDefault(ext => ext.Number.Equals(extension)) == null)
            {
                OnRegistrationCompleted?.Invoke(false);
                new LogEventBuilder(_logService).Message("Registration of extension(s) failed. No available extension(s)").Error();
                return;
            }

            OnRegistrationCompleted?.Invoke(false);

            // With no domain on record there is no status to move, so the failure is only logged.
            if (_userDomains.LastTriedDomain == null)
            {
                new LogEventBuilder(_logService).Message("Registration of extension(s) failed. LastTriedDomain is null").Property("extension", extension).Error();
                return;
            }

            // Status moves to Disconnected from Never, Connected or any other value; a failure
            // while already Disconnected is only logged as a warning on retry.
            if (_userDomains.LastTriedDomain.Status == PbxDomainStatus.Never)
            {
                _userDomains.LastTriedDomain.Status = PbxDomainStatus.Disconnected;

                new LogEventBuilder(_logService).Message("Registration of extension(s) failed on login.")
                    .Property("extension", extension)
                    .Property("domain", _userDomains.LastTriedDomain?.Domain ?? "null")
                    .Property("failed", _userDomains.LastTriedDomain?.Failed.ToString() ?? "null").Error();
            }
            else if (_userDomains.LastTriedDomain.Status == PbxDomainStatus.Disconnected)
            {
                new LogEventBuilder(_logService).Message("Registration of extension(s) failed on retry.")
                    .Property("extension", extension)
                    .Property("domain", _userDomains.LastTriedDomain?.Domain ?? "null")
                    .Property("failed", _userDomains.LastTriedDomain?.Failed.ToString() ?? "null").Warn();
            }
            else if (_userDomains.LastTriedDomain.Status == PbxDomainStatus.Connected)
            {
                _userDomains.LastTriedDomain.Status = PbxDomainStatus.Disconnected;

                new LogEventBuilder(_logService).Message("Registration of extension(s) failed after successful registration.")
                    .Property("extension", extension)
                    .Property("domain", _userDomains.LastTriedDomain?.Domain ?? "null")
                    .Property("failed", _userDomains.LastTriedDomain?.Failed.ToString() ?? "null").Error();
            }
            else
            {
                _userDomains.LastTriedDomain.Status = PbxDomainStatus.Disconnected;

                new LogEventBuilder(_logService).Message("Registration of extension(s) failed. Domain status is unknown.")
                        .Property("extension", extension)
                        .Property("domain", _userDomains.LastTriedDomain?.Domain ?? "null")
                        .Property("failed", _userDomains.LastTriedDomain?.Failed.ToString() ?? "null").Error();
            }
        }

        /// <summary>
        /// Does the same work as TearDown.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void Dispose()
        {
            TearDown();
        }

        public void TearDown()
        {
            // Returns early only when no sip service was given; otherwise _userDomains must exist,
            // so Setup must have run.
            if (_sipService == null)
            {
                return;
            }

            // All five sip handlers are detached, including the registration handlers that
            // Register may have left attached.
            _userDomains.Dispose();
            _sipService.MessageWaiting -= OnMessageWaiting;
            _sipService.MessageWaitingLineNo -= OnMessageWaitingLineNo;
            _sipService.CfwdExtensionLineUpdate -= OnCfwdExtensionLineUpdate;
            _sipService.ExtensionRegistered -= OnExtensionRegistered;
            _sipService.ExtensionRegistrationFailed -= OnExtensionRegistrationFailed;
        }
    }
}
