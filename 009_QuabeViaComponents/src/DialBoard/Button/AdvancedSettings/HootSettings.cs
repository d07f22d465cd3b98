/*
 * Edits a hoot button's float, popup and latching options. Setup copies the current values from
 * the view model, decides whether the latching option is shown, computes CanSave, and then loads
 * the other users on the button. Each option setter calls UpdateCanSave, which compares the fields
 * with the view model, so CanSave is true only while at least one option differs. Save sends just
 * the changed fields and, on success, hands this object to the view model. Setup must run first so
 * that the copied values match the view model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings {
    public class HootSettings : Settings {
        private readonly ICloudHubService _cloudHubService;
        private LargeHootViewModel _viewModel;
        private bool _float;
        private bool _popup;
        private bool _isLatching;
        private IEnumerable<HootButtonInfo> _users;
        /// <summary>
        /// While true, UpdateCanSave returns at once so that the assignments in Setup do not each
        /// recompute CanSave.
        /// </summary>
        private bool _isSetup;

        public HootSettings(LargeHootViewModel viewModel, ICloudHubService cloudHubService) {
            ViewModel = viewModel;
            _cloudHubService = cloudHubService;
            // Users starts as an empty list and stays empty until Setup loads users.
            Users = new List<HootButtonInfo>();
        }

        public bool ShowLatchingOption { get; set; }

        public bool Float {
            get { return _float; }
            set {
                // SetProperty returns true only when the value changes, so assigning the same
                // value again does not recompute CanSave.
                if (SetProperty(ref _float, value)) {
                    UpdateCanSave();
                }
            }
        }

        public bool PopUp {
            get { return _popup; }
            set {
                if (SetProperty(ref _popup, value)) {
                    UpdateCanSave();
                }
            }
        }

        public IEnumerable<HootButtonInfo> Users {
            get { return _users; }
            set { SetProperty(ref _users, value); }
        }

        public LargeHootViewModel ViewModel {
            get { return _viewModel; }
            private set { SetProperty(ref _viewModel, value); }
        }

        public override async Task Save() {
            // With nothing changed, no request is sent.
            if (!CanSave) return;

            // The update carries the button id plus only the fields whose value differs from the
            // view model; the unchanged fields are not assigned.
            var updated = new userButtonArr {
                Id = ViewModel.Button.Id
            };
            
            if (Float != ViewModel.AllowFloat) {
                updated.AllowFloat = Float;
            }

            if (PopUp != ViewModel.AllowPopupNotification) {
                updated.AllowPopUp = PopUp;
            }
            
            if (IsLatching != ViewModel.IsLatching) {
                updated.IsLatching = IsLatching;
            }

            var parameters = new Dictionary<string, string> { ["action"] = "user", ["cmd"] = "V3Button" };
            var response = await ViewModel.ProtobufService.PutAsync<userButtonArrList>(parameters, updated);

            ViewModel.LogSettingsResult(response);
            // The response is logged whatever its status. On failure the view model is not
            // updated, so CanSave stays true and Save can be tried again.
            if (!response.IsSuccessStatusCode) return;

            ViewModel.ApplySettings(this);
        }

        public bool IsLatching {
            get { return _isLatching; }
            set { 
                if(SetProperty(ref _isLatching, value)) {
                    UpdateCanSave();
                }
            }
        }

        public override void RevertLabel()
        {
        }
        public bool IsRecorded { get; private set; }

        public async Task Setup() {
            // Setup starts by setting the flag so the assignments below skip UpdateCanSave before
            // the single recompute.
            _isSetup = true;
            Float = ViewModel.AllowFloat;
            PopUp = ViewModel.AllowPopupNotification;
            // The latching option is shown only when the cloud hub reports at least one device and
            // the button is a talker; IsLatching is copied either way.
            ShowLatchingOption = _cloudHubService.GetDevices().Any() && ViewModel.Button.IsTalker;
            IsLatching = ViewModel.IsLatching;
            IsRecorded = ViewModel.InitiallyRecorded;
            // The flag is cleared and CanSave computed from the copied values before the button
            // details below are fetched, so a change made while they load, or after the call
            // throws, updates CanSave.
            _isSetup = false;
            UpdateCanSave();

            var response = await ViewModel.InvitationService.GetButtonInformationAsync(ViewModel.Button.C9RefNum);
            // Users is replaced only when the request succeeds and returns rows; otherwise it
            // keeps its earlier value.
            if (response.IsSuccessStatusCode && response.Data.Any()) {
                // Leaves out the current user, sorts by first name and marks users found among the
                // button's talkers. The query is deferred, so each enumeration of Users runs it
                // again and builds new HootButtonInfo objects.
                Users = response.Data.Where(u => u.Username != ViewModel.UserInfo.UserName).OrderBy(p => p.FirstName)
                    .Select(p => new HootButtonInfo(p) { IsTalker = ViewModel.Button.Talkers.Any(s => s.UserName == p.Username) });
            }

            _isSetup = false;

        }

        private void UpdateCanSave() {
            if (_isSetup) return;

            // Turning Float on and then off again makes this false, so CanSave returns to false.
            var save =
                _float != ViewModel.AllowFloat
                || _isLatching != ViewModel.IsLatching
                || _popup != ViewModel.AllowPopupNotification;

            if (save != CanSave) {
                CanSave = save;
            }

        }
    }


    /// <summary>
    /// Pairs one user's button information with whether that user is a talker on the button.
    /// </summary>
    public class HootButtonInfo {
        
        public HootButtonInfo(BtnInfo buttonInfo) {
            BtnInfo = buttonInfo;
        }

        public BtnInfo BtnInfo { get; }
        public bool IsTalker { get; set; }
    }
}
