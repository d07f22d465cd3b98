/*
 * Holds the editable advanced settings of a non-multicast hoot button. It copies them from the
 * view model and compares them against it to decide whether saving is allowed. Setup loads Float,
 * PopUp, IsLatching and IsRecorded, recomputes CanSave, then fetches the button's users to build
 * the Users list. Each later change to Float, PopUp or IsLatching runs the comparison again. Save
 * sends a protobuf PUT with only the changed fields and logs the result; on success it applies
 * this object to the view model and writes a KPI line if latching changed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9CallTypes.Hoot.AdvancedSettings;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using Google.Protobuf;

namespace C9CallTypes.Hoot.AdvancedSettings
{
    public class NonMultiCastHootSettings : Settings
    {
        private readonly ILogService _logService;
        /// <summary>
        /// Holds the saved values that every CanSave comparison and Save read. It is set once, in
        /// the constructor.
        /// </summary>
        private NonMultiCastHootViewModel _viewModel;
        private bool _isSetup;
        private bool _float;
        private bool _popup;
        private bool _isLatching;
        private IEnumerable<NonMultiCastHootButtonInfo> _users;

        /// <summary>
        /// The latching option is shown only when the cloud hub reports at least one device.
        /// </summary>
        public NonMultiCastHootSettings(NonMultiCastHootViewModel viewModel, ICloudHubService cloudHubService, ILogService logService)
        {
            ViewModel = viewModel;
            // The devices are queried only here, so devices added later do not change
            // ShowLatchingOption for this instance.
            ShowLatchingOption = cloudHubService.GetDevices().Any();
            _logService = logService;
        }

        public bool ShowLatchingOption { get; set; }

        public NonMultiCastHootViewModel ViewModel
        {
            get => _viewModel;
            private set => SetProperty(ref _viewModel, value);
        }

        public bool Float
        {
            get => _float;
            set
            {
                if (SetProperty(ref _float, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool PopUp
        {
            get => _popup;
            set
            {
                if (SetProperty(ref _popup, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public IEnumerable<NonMultiCastHootButtonInfo> Users
        {
            get => _users;
            set => SetProperty(ref _users, value);
        }

        public bool IsLatching
        {
            get => _isLatching;
            set
            {
                if (SetProperty(ref _isLatching, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool IsRecorded { get; private set; }

        /// <summary>
        /// _isSetup suppresses UpdateCanSave while the fields are loaded from the view model, then
        /// it is recomputed once.
        /// </summary>
        public async Task Setup()
        {
            _isSetup = true;

            Float = ViewModel.AllowFloat;
            PopUp = ViewModel.AllowPopupNotification;
            IsLatching = ViewModel.IsLatching;
            IsRecorded = ViewModel.InitiallyRecorded;

            _isSetup = false;
            UpdateCanSave();

            var userResponse = await ViewModel.InvitationService.GetButtonInformationAsync(      
                ViewModel.Button.C9RefNum
            );

            // Users is left unchanged when the request fails or returns no data.
            if(userResponse.IsSuccessStatusCode && userResponse.Data.Any())
            {
                // Users holds a deferred LINQ query. The username filter, the sort and the
                // IsTalker check run again on each enumeration, and each run builds new
                // NonMultiCastHootButtonInfo objects. The current user is left out.
                Users = userResponse.Data
                    .Where(u => u.Username != ViewModel.UserInfo.UserName)
                    .OrderBy(p => p.FirstName)
                    .Select(p => new NonMultiCastHootButtonInfo(p)
                    {
                        IsTalker = ViewModel.Button.Talkers.Any(s => s.UserName == p.Username)
                    });

                // The dialed-in row is appended after OrderBy, so it always comes last, whatever
                // its first name.
                if (ViewModel.HasDid)
                {
                    // A placeholder row for dialed-in users, which has a first name only.
                    Users = Users.Concat
                    (
                        new [] 
                        { 
                            new NonMultiCastHootButtonInfo(new BtnInfo
                            {
                                FirstName = "Dialed-In User(s)"
                            })
                        }
                    );
                }
            }

            // Reset so that later edits to Float, PopUp or IsLatching update CanSave.
            _isSetup = false;
        }

        /// <summary>
        /// Example: with AllowFloat true, setting Float to false makes canSave true, and setting it
        /// back to true makes it false again, as long as PopUp and IsLatching still match.
        /// </summary>
        private void UpdateCanSave()
        {
            if (_isSetup)
                return;

            // Only Float, PopUp and latching count as changes. IsRecorded never enables saving.
            var canSave = _float != ViewModel.AllowFloat || _isLatching != ViewModel.IsLatching || _popup != ViewModel.AllowPopupNotification;

            if (canSave != CanSave)
            {
                CanSave = canSave;
            }
        }

        public override async Task Save()
        {
            // Returns without a request when nothing differs from the view model, for example
            // after a toggle is switched on and then back off.
            if (!CanSave) return;

            // Sends only the fields that differ from the view model, always together with the
            // button id.
            var userButton = new userButtonArr
            {
                Id = ViewModel.Button.Id
            };

            if (Float != ViewModel.AllowFloat)
            {
                userButton.AllowFloat = Float;
            }

            if (PopUp != ViewModel.AllowPopupNotification)
            {
                userButton.AllowPopUp = PopUp;
            }

            // Captured before the awaited PUT, so the KPI step below uses this comparison and does
            // not read the view model again after ApplySettings.
            var hasLatchingChanged = IsLatching != ViewModel.IsLatching;

            if (hasLatchingChanged)
            {
                userButton.IsLatching = IsLatching;
            }

            var query = new Dictionary<string, string>
            {
                {"action", "user"},
                {"cmd", "V3Button"}
            };

            // The PUT carries one userButtonArr. Fields that were not assigned above are left at
            // their default in the message.
            var response = await ViewModel.ProtobufService.PutAsync<userButtonArrList>(query, userButton);

            // Logged on every response, whether it succeeded or failed.
            ViewModel.LogSettingsResult(response);

            // Local settings and the KPI log are updated only after the server accepts the change.
            if (response.IsSuccessStatusCode)
            {
                ViewModel.ApplySettings(this);

                if (hasLatchingChanged)
                {
                    if (IsLatching)
                        _logService.Kpi("Hoot Button behavior set to Latching through advanced settings.");
                    else
                        _logService.Kpi("Hoot Button behavior set to Momentary through advanced settings.");
                }                
            }
        }

        /// <summary>
        /// The body is empty, so a call to RevertLabel leaves every field of this class unchanged.
        /// </summary>
        public override void RevertLabel()
        {
        }
    }
}
