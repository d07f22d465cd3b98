/*
 * Converts an editor BoardButton into the ButtonConfiguration DTO that is saved for the board.
 * ToConfig copies the label, latch, pin and position fields, and asks the private ToCategory for
 * the saved category. It then uses the call button's CallButtonType to choose which field receives
 * its Key: ConnectionId, ButtonLabel, GroupRef, ContactId or Extension. ToCategory and the switch
 * in ToConfig handle the same eight types, and any other type throws NotImplementedException. Both
 * methods dereference button.SelectedCallButton, so it must be non-null.
 */
using System;
using System.Reactive;
using C9ButtonBoard.Wpf.Settings.CallButtons;
using DrariRia.Dto;
using DrameNix.Common;

namespace C9ButtonBoard.Wpf.Settings
{
    public static class ButtonBoardSettingsExtensions
    {
        public static ButtonConfiguration ToConfig(this BoardButton button)
        {
            // ButtonPage is the index of the page's first button, PageNumber times 24, so
            // PageNumber 2 gives 48. ToCategory runs inside this initializer, before the switch
            // below, so an unlisted CallButtonType throws from ToCategory before the switch's
            // default is reached.
            ButtonConfiguration config = new()
            {
                ButtonLabel = button.SelectedCallButton.Name,
                Latched = button.LatchOn,
                Pinned = button.Pinned,
                ButtonNumber = (uint)button.Number,
                ButtonPage = (uint)((button.PageNumber) * 24),
                ButtonType = new()
                {
                    CategoryType = button.SelectedCallButton.ToCategory()
                }
            };

            // Each case copies Key into at most one field of the config and leaves the other
            // optional fields unset.
            switch (button.SelectedCallButton.CallButtonType)
            {
                case CallButtonType.ShoutDown:
                case CallButtonType.RingDown:
                case CallButtonType.Hoot:
                case CallButtonType.Intercom:
                    config.ConnectionId = button.SelectedCallButton.Key;
                    break;
                case CallButtonType.GoToPage:
                    // For go-to-page buttons the Key replaces the label taken from Name above.
                    config.ButtonLabel = button.SelectedCallButton.Key;
                    break;
                // Group and function buttons both store Key as a group reference.
                case CallButtonType.Group:
                case CallButtonType.Function:
                    config.GroupRef = button.SelectedCallButton.Key;
                    break;
                case CallButtonType.SpeedDial:
                case CallButtonType.Extension:
                    // The runtime class picks the field. ContactCallButton and
                    // CdtSpeedDialCallButton save a numeric ContactId, and the two extension
                    // classes save an Extension whose Id is Key. A button of these types that is
                    // none of the four classes leaves both fields unset.
                    if (button.SelectedCallButton is ContactCallButton contactCallButton)
                    {
                        // Key must be a decimal number string that fits in a long, or
                        // Convert.ToInt64 throws FormatException or OverflowException.
                        config.ContactId = Convert.ToInt64(contactCallButton.Key);
                    }
                    else if (button.SelectedCallButton is ExtensionCallButton extensionCallButton)
                    {
                        config.Extension = new Extension
                        {
                            Id = extensionCallButton.Key
                        };
                    }
                    else if (button.SelectedCallButton is CdtSpeedDialCallButton cdtSpeedDialCallButton)
                    {
                        config.ContactId = Convert.ToInt64(cdtSpeedDialCallButton.Key);
                    }
                    else if (button.SelectedCallButton is CdtExtensionCallButton cdtExtensionCallButton)
                    {
                        config.Extension = new Extension
                        {
                            Id = cdtExtensionCallButton.Key
                        };
                    }

                    break;
                default:
                    throw new NotImplementedException("Category switch case missed and should be handled");
            }

            return config;
        }

        /// <summary>
        /// Maps a call button to its saved category. CDT speed dials and CDT extensions share the
        /// contact and extension types but are saved as Cdt.
        /// </summary>
        private static CategoryType ToCategory(this ICallButton callButton)
        {
            switch (callButton.CallButtonType)
            {
                case CallButtonType.ShoutDown:
                    return CategoryType.Shoutdown;
                case CallButtonType.RingDown:
                    return CategoryType.Ringdown;
                case CallButtonType.Hoot:
                    return CategoryType.Largehoot;
                case CallButtonType.Extension:
                case CallButtonType.SpeedDial:
                    // Any other class with these types, such as ContactCallButton or
                    // ExtensionCallButton, is saved as C2C.
                    return callButton is CdtSpeedDialCallButton || callButton is CdtExtensionCallButton
                        ? CategoryType.Cdt
                        : CategoryType.C2C;
                case CallButtonType.Function:
                    return CategoryType.Function;
                case CallButtonType.GoToPage:
                    return CategoryType.Goto;
                case CallButtonType.Group:
                    return CategoryType.Group;
                case CallButtonType.Intercom:
                    return CategoryType.Intercom;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
