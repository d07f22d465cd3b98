/*
 * Edits the float, pop-up and latching flags of a non-multicast hoot button and lists the other
 * users on it. The constructor only stores the view model; Setup must be awaited to copy the
 * current flags and fetch the user list through the invitation service. The flag setters rerun
 * UpdateCanSave, which compares against the view model. Save sends only the changed flags and
 * applies them to the view model after a successful response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
    public class NonMultiCastHootSettings : Settings
    {

        private NonMultiCastHootViewModel _viewModel;
        private bool _isSetup;
        private bool _float;
        private bool _popup;
        private bool _isLatching;
        private IEnumerable<NonMultiCastHootButtonInfo> _users;

        public NonMultiCastHootSettings(NonMultiCastHootViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public NonMultiCastHootViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            private set
            {
                SetProperty(ref _viewModel, value);
            }
        }

        public bool Float 
        {
            get
            {
                return _float;
            }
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
            get
            {
                return _popup;
            }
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
            get
            {
                return _users;
            }
            set
            {
                SetProperty(ref _users, value);
            }
        }

        public bool IsLatching
        {
            get
            {
                return _isLatching;
            }
            set
            {
                if (SetProperty(ref _isLatching, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool IsRecorded { get; private set; }

        public async Task Setup()
        {
            // The flags are loaded under the _isSetup guard, so UpdateCanSave runs once afterwards
            // against the loaded values.
            _isSetup = true;
            Float = ViewModel.AllowFloat;
            PopUp = ViewModel.AllowPopupNotification;
            IsLatching = ViewModel.IsLatching;
            IsRecorded = ViewModel.InitiallyRecorded;
            _isSetup = false;
            UpdateCanSave();

            var result = await ViewModel.InvitationService.GetButtonInformationAsync(ViewModel.Button.C9RefNum, null);
            // Users is replaced only when the request succeeds and returns at least one entry.
            // Otherwise it keeps its earlier value, which is null before the first successful
            // load.
            if(result.IsSuccessStatusCode && result.Data.Any())
            {
                // The current user is left out and the others are sorted by first name. IsTalker
                // is true when a talker on the button has the same username. Users holds a
                // deferred query, so its items are built anew each time it is enumerated.
                Users = result.Data.Where(u => u.Username != ViewModel.UserInfo.UserName).OrderBy(p => p.FirstName).Select(p => new NonMultiCastHootButtonInfo(p)
                    {
                        IsTalker = ViewModel.Button.Talkers.Any(s => s.UserName == p.Username)
                    });

                // When the view model reports HasDid, a placeholder entry with only a first name
                // is appended after the sorted users, so it always comes last.
                if (ViewModel.HasDid)
                    Users = Users.Concat(new[] { new NonMultiCastHootButtonInfo(new BtnInfo() { FirstName = "Dialed-In User(s)" }) });
            }

            _isSetup = false;
        }

        /// <summary>
        /// Only float, latching and pop-up count as changes. There is no label here and no
        /// character check on CanSave.
        /// </summary>
        private void UpdateCanSave()
        {
            if (_isSetup)
            {
                return;
            }

            var canSave = _float != ViewModel.AllowFloat || _isLatching != ViewModel.IsLatching || _popup != ViewModel.AllowPopupNotification;
            if (canSave != CanSave)
            {
                CanSave = canSave;
            }

        }

        public override async Task Save()
        {
            if (!CanSave)
            {
                return;
            }

            // Id identifies the button. Only the changed float, pop-up and latching values are added.
            var settings = new userButtonArr
            {
                Id = ViewModel.Button.Id
            };

            if (Float != ViewModel.AllowFloat)
            {
                settings.AllowFloat = Float;
            }
            if (PopUp != ViewModel.AllowPopupNotification)
            {
                settings.AllowPopUp = PopUp;
            }
            if (IsLatching != ViewModel.IsLatching)
            {
                settings.IsLatching = IsLatching;
            }

            var headers = new Dictionary<string, string>
            {
                { "action", "user" },
                { "cmd", "V3Button" }
            };

            // Failures are only logged through LogSettingsResult. The edited flags stay here and
            // are not applied to the view model.
            var response = await ViewModel.ProtobufService.PutAsync<userButtonArrList>(headers, settings);
            ViewModel.LogSettingsResult(response);

            if (response.IsSuccessStatusCode)
            {
                ViewModel.ApplySettings(this);
            }
        }

        /// <summary>
        /// No label is edited on this button, so there is nothing to revert.
        /// </summary>
        public override void RevertLabel()
        {
        }
    }

    /// <summary>
    /// Pairs a user's BtnInfo with whether that user is a talker on the button. IsTalker is filled
    /// in by NonMultiCastHootSettings.Setup.
    /// </summary>
    public class NonMultiCastHootButtonInfo
    {
        public NonMultiCastHootButtonInfo(BtnInfo buttonInfo)
        {
            BtnInfo = buttonInfo;
        }

        public BtnInfo BtnInfo { get; }

        public bool IsTalker { get; set; }
    }
}
