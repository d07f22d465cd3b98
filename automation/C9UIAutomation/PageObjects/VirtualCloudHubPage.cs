/*
 * Page objects for the Virtual CloudHub window and its buttons. VirtualCloudHubPageBase pins the
 * window to 960 by 720 and finds each control by automation ID through WaitCreateElement.
 * Per-display lookups first build a display page over that display's content element and then
 * delegate to it. The many empty subclasses carry no code of their own; their class and interface
 * types are what the button pages test with `is` to decide which reads are allowed.
 * VirtualCloudHubButtonPage clicks its element and reads LED state.
 * VirtualCloudHubDisplayButtonPage reads labels, icons and colours. Both decode the element's JSON
 * status string into a packet object.
 */
using C9CloudHub.Contracts;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;

namespace C9UIAutomation.PageObjects
{
    public class VirtualCloudHubPageBase : WindowPage
    {
        /// <summary>
        /// Gets the owning process from the window element and reuses the process constructor, so
        /// both paths set the same title, input mode and window sizes.
        /// </summary>
        internal VirtualCloudHubPageBase(IWindowElement windowElement)
            : this(GetProcess(windowElement))
        {
        }

        /// <summary>
        /// Passes the window title and mouse input mode to the window page base.
        /// </summary>
        internal VirtualCloudHubPageBase(Process process)
            : base(process, "Virtual CloudHub", InputMode.Mouse)
        {
            // Default, minimum and maximum are all set to 960 by 720, so the allowed size range
            // collapses to that one size.
            DefaultWindowSize = new Size(960, 720);
            MinimumWindowSize = DefaultWindowSize;
            MaximumWindowSize = DefaultWindowSize;
        }

        /// <summary>
        /// Only Left and Right have a display element; any other value throws
        /// ArgumentOutOfRangeException before any UI lookup.
        /// </summary>
        internal IElement GetDisplayElement(VirtualCloudHubDisplay display)
        {
            string automationId;
            switch (display)
            {
                case VirtualCloudHubDisplay.Left:
                    automationId = "VirtualCloudHubDisplayLeft";
                    break;
                case VirtualCloudHubDisplay.Right:
                    automationId = "VirtualCloudHubDisplayRight";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return WaitCreateElement<IElement>(Locate.ByAutomationId(automationId));
        }

        internal IElement GetDisplayContentElement(VirtualCloudHubDisplay display)
        {
            // The content element has the same automation ID under both displays. It is therefore
            // looked up relative to the chosen display element, which keeps the left and right
            // contents apart.
            return WaitCreateElement<IElement>(Locate.ByAutomationId("VirtualCloudHubDisplay", ReferenceType.Relative, GetDisplayElement(display)));
        }

        /// <summary>
        /// This lookup and the four after it build a new display page over a freshly located
        /// content element each time and delegate to it, so every call walks the UI again.
        /// </summary>
        internal IElement GetButtonStackElement(VirtualCloudHubDisplay display, VirtualCloudHubButtonStack buttonStack)
        {
            return GetDisplayPageBase(display).GetButtonStackElement(buttonStack);
        }

        internal IElement GetDisplayRowElement(VirtualCloudHubDisplay display, int index)
        {
            return GetDisplayPageBase(display).GetDisplayRowElement(index);
        }

        internal IButtonElement GetButton(VirtualCloudHubDisplay display, VirtualCloudHubButtonStack buttonStack, int buttonIndex)
        {
            return GetDisplayPageBase(display).GetButton(buttonStack, buttonIndex);
        }

        internal IButtonElement GetNavigationButton(VirtualCloudHubDisplay display, VirtualCloudHubNavigationButton navigationButton)
        {
            return GetDisplayPageBase(display).GetNavigationButton(navigationButton);
        }

        internal ITextElement GetNavigationButtonTextElement(VirtualCloudHubDisplay display, VirtualCloudHubNavigationButton navigationButton)
        {
            return GetDisplayPageBase(display).GetNavigationButtonTextElement(navigationButton);
        }

        /// <summary>
        /// Function buttons are numbered from 1. Only 1, 2 and 3 resolve; 0, 4 or any other value
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        internal IButtonElement GetFunctionButton(int buttonIndex)
        {
            string automationId;
            switch (buttonIndex)
            {
                case 1:
                    automationId = "VirtualCloudHubFunctionButton1";
                    break;
                case 2:
                    automationId = "VirtualCloudHubFunctionButton2";
                    break;
                case 3:
                    automationId = "VirtualCloudHubFunctionButton3";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId(automationId));
        }

        /// <summary>
        /// LeftHandset maps to the left handset button and RightHandset to the right one. Every other
        /// DeviceType throws.
        /// </summary>
        internal IButtonElement GetDeviceButton(DeviceType device)
        {

            string automationId;
            // Microphone also resolves here, to its own button. Any value other than the two
            // handsets and the microphone throws ArgumentOutOfRangeException.
            switch (device)
            {
                case DeviceType.LeftHandset:
                    automationId = "VirtualCloudHubLeftHandsetButton";
                    break;
                case DeviceType.Microphone:
                    automationId = "VirtualCloudHubMicrophoneButton";
                    break;
                case DeviceType.RightHandset:
                    automationId = "VirtualCloudHubRightHandsetButton";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId(automationId));
        }
        /// <summary>
        /// These single controls exist once per window, so unlike the display lookups they take no
        /// display argument.
        /// </summary>
        internal IButtonElement GetHoldButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("VirtualCloudHubHoldButton"));
        }

        internal IButtonElement GetHangUpButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("VirtualCloudHubHangUpButton"));
        }

        internal IButtonElement GetDialPadButton(VirtualCloudHubDialPadKey dialPadKey)
        {
            // The ID suffix is the key's numeric enum value, not its name, so a key whose value is
            // 5 is found under the ID ending in _5.
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId($"VirtualCloudHubNumberPadButton_{(int)dialPadKey}"));
        }

        internal IButtonElement GetVolumeSettingButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("VirtualCloudHubVolumeSettingButton"));
        }

        internal IButtonElement GetVolumeUpButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("VirtualCloudHubVolumeUpButton"));
        }

        internal IButtonElement GetVolumeDownButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("VirtualCloudHubVolumeDownButton"));
        }

        internal IElement GetHandsetStatusElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("VirtualCloudHubHandsetStatus"));
        }
        
        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("PART_Close"));
        }

        /// <summary>
        /// Each call locates the display's content element again and wraps it in a new display base
        /// page; nothing is cached between calls.
        /// </summary>
        internal VirtualCloudHubDisplayPageBase GetDisplayPageBase(VirtualCloudHubDisplay display)
        {
            return new VirtualCloudHubDisplayPageBase(WindowElement, GetDisplayContentElement(display));
        }
        /// <summary>
        /// Goes through a new display base page, so the row is looked up only under the given
        /// display's content element.
        /// </summary>
        protected VirtualCloudHubDisplayRowPageBase GetDisplayRowPageBase(VirtualCloudHubDisplay display, int index)
        {
            return GetDisplayPageBase(display).GetDisplayRowPageBase(index);
        }
    }
    /// <summary>
    /// Adds no members. Implementing IVirtualCloudHubLedButtonPage is what lets LedColor and
    /// IsLedBlinking run instead of throwing.
    /// </summary>
    public class VirtualCloudHubLedButtonPage : VirtualCloudHubButtonPage, IVirtualCloudHubLedButtonPage
    {
        public VirtualCloudHubLedButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }
    /// <summary>
    /// GetLabel, GetBackgroundColor, GetTextColor and GetBorderColor throw for this type and for
    /// the Empty page type.
    /// </summary>
    public class VirtualCloudHubDisplayButtonClearPage : VirtualCloudHubDisplayButtonPage, IVirtualCloudHubDisplayButtonClearPage
    {
        public VirtualCloudHubDisplayButtonClearPage(IWindowElement windowElement, IElement element, VirtualCloudHubDisplay display, int index, VirtualCloudHubButtonStack stack) : base(windowElement, element, display, index, stack)
        {
        }
    }
    /// <summary>
    /// Refused by the same reads as the Clear page, and also by GetDetail, the two blink reads and
    /// the Standard-only reads.
    /// </summary>
    public class VirtualCloudHubDisplayButtonEmptyPage : VirtualCloudHubDisplayButtonPage, IVirtualCloudHubDisplayButtonEmptyPage
    {
        public VirtualCloudHubDisplayButtonEmptyPage(IWindowElement windowElement, IElement element, VirtualCloudHubDisplay display, int index, VirtualCloudHubButtonStack stack) : base(windowElement, element, display, index, stack)
        {
        }
    }
    /// <summary>
    /// Apart from Standard, this is the only type GetDetail accepts. The blink reads and the
    /// Standard-only reads throw for it.
    /// </summary>
    public class VirtualCloudHubDisplayButtonHistoryPage : VirtualCloudHubDisplayButtonPage, IVirtualCloudHubDisplayButtonHistoryPage
    {
        public VirtualCloudHubDisplayButtonHistoryPage(IWindowElement windowElement, IElement element, VirtualCloudHubDisplay display, int index, VirtualCloudHubButtonStack stack) : base(windowElement, element, display, index, stack)
        {
        }
    }
    /// <summary>
    /// Shares the blink rate and blink background reads with Standard pages, but GetDetail,
    /// GetLeftInfo, GetRightInfo and HasMuteIcon throw for it.
    /// </summary>
    public class VirtualCloudHubDisplayButtonSimplePage : VirtualCloudHubDisplayButtonPage, IVirtualCloudHubDisplayButtonSimplePage
    {
        public VirtualCloudHubDisplayButtonSimplePage(IWindowElement windowElement, IElement element, VirtualCloudHubDisplay display, int index, VirtualCloudHubButtonStack stack) : base(windowElement, element, display, index, stack)
        {
        }
    }
    /// <summary>
    /// This is the one type that every type-checked read in VirtualCloudHubDisplayButtonPage
    /// accepts.
    /// </summary>
    public class VirtualCloudHubDisplayButtonStandardPage : VirtualCloudHubDisplayButtonPage, IVirtualCloudHubDisplayButtonStandardPage
    {
        public VirtualCloudHubDisplayButtonStandardPage(IWindowElement windowElement, IElement element, VirtualCloudHubDisplay display, int index, VirtualCloudHubButtonStack stack) : base(windowElement, element, display, index, stack)
        {
        }
    }
    /// <summary>
    /// The row classes add no members. GetDisplayRowPage picks one of them for each row type.
    /// </summary>
    public class VirtualCloudHubDisplayRowBlankPage : VirtualCloudHubDisplayRowPage, IVirtualCloudHubDisplayRowBlankPage
    {
        public VirtualCloudHubDisplayRowBlankPage(IWindowElement windowElement, IElement element, VirtualCloudHubDisplay display, int index) : base(windowElement, element, display, index)
        {
        }
    }
    public class VirtualCloudHubDisplayRowCallWellPage : VirtualCloudHubDisplayRowPage, IVirtualCloudHubDisplayRowCallWellPage
    {
        public VirtualCloudHubDisplayRowCallWellPage(IWindowElement windowElement, IElement element, VirtualCloudHubDisplay display, int index) : base(windowElement, element, display, index)
        {
        }
    }
    /// <summary>
    /// The only row kind the display page treats as holding buttons. Its searches, its index lookup
    /// and GetDisplayButtonPages all test for this class.
    /// </summary>
    public class VirtualCloudHubDisplayRowButtonDuoPage : VirtualCloudHubDisplayRowPage, IVirtualCloudHubDisplayRowButtonDuoPage
    {
        public VirtualCloudHubDisplayRowButtonDuoPage(IWindowElement windowElement, IElement element, VirtualCloudHubDisplay display, int index) : base(windowElement, element, display, index)
        {
        }
    }
    public class VirtualCloudHubDisplayRowSimpleCallWellPage : VirtualCloudHubDisplayRowPage, IVirtualCloudHubDisplayRowSimpleCallWellPage
    {
        public VirtualCloudHubDisplayRowSimpleCallWellPage(IWindowElement windowElement, IElement element, VirtualCloudHubDisplay display, int index) : base(windowElement, element, display, index)
        {
        }
    }
    public class VirtualCloudHubDisplayRowVolumeAdjustPage : VirtualCloudHubDisplayRowPage, IVirtualCloudHubDisplayRowVolumeAdjustPage
    {
        public VirtualCloudHubDisplayRowVolumeAdjustPage(IWindowElement windowElement, IElement element, VirtualCloudHubDisplay display, int index) : base(windowElement, element, display, index)
        {
        }
    }
    public class VirtualCloudHubDisplayRowVolumeRightPage : VirtualCloudHubDisplayRowPage, IVirtualCloudHubDisplayRowVolumeRightPage
    {
        public VirtualCloudHubDisplayRowVolumeRightPage(IWindowElement windowElement, IElement element, VirtualCloudHubDisplay display, int index) : base(windowElement, element, display, index)
        {
        }
    }
    /// <summary>
    /// Acts on the element it was built with. The display and navigation lookups hand it a freshly
    /// located button element each time.
    /// </summary>
    public class VirtualCloudHubButtonPage : VirtualCloudHubButtonPageBase, IVirtualCloudHubButtonPage
    {
        public VirtualCloudHubButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public void Press()
        {
            GetButtonElement().Click();
        }

        /// <summary>
        /// The button stays held until Release is called on a page over the same element.
        /// </summary>
        public void PressAndHold()
        {
            GetButtonElement().ClickAndHold();
        }

        public void Release()
        {
            GetButtonElement().Release();
        }

        /// <summary>
        /// The check is on this object's runtime type. Objects implementing
        /// IVirtualCloudHubLedButtonPage, such as VirtualCloudHubLedButtonPage, pass; a plain
        /// VirtualCloudHubButtonPage throws.
        /// </summary>
        public CloudHubSettings.Color LedColor()
        {
            if(this is IVirtualCloudHubLedButtonPage)
            {
                return GetUsbPacket().GetColor();
            } else
            {
                throw new Exception("invalid button type");
            }

        }
        public bool IsLedBlinking()
        {
            if( this is IVirtualCloudHubLedButtonPage)
            {
                return GetUsbPacket().IsBlinking();
            } else
            {
                throw new Exception("invalid button type");
            }
        }

        public CloudHubLedSimplifiedUsbPacket GetUsbPacket()
        {
            // Status, from the base class, is parsed as JSON into the LED packet. A JSON null
            // result becomes an exception here instead of a null return.
            var usbPacket = JsonConvert.DeserializeObject<CloudHubLedSimplifiedUsbPacket>(Status);
            if (usbPacket == null)
            {
                throw new Exception("Could not deserialized button status");
            }

            return usbPacket;
        }
    }
    public class VirtualCloudHubDisplayButtonPage : VirtualCloudHubDisplayButtonPageBase, IVirtualCloudHubDisplayButtonPage
    {
        /// <summary>
        /// Display, index and stack are kept so that GetButton can find the same physical button
        /// again later through a new window page.
        /// </summary>
        public VirtualCloudHubDisplayButtonPage(IWindowElement windowElement, IElement element, VirtualCloudHubDisplay display, int index, VirtualCloudHubButtonStack stack) : base(windowElement, element)
        {
            Display = display;
            Index = index;
            Stack = stack;
        }
        VirtualCloudHubDisplay Display { get; }
        int Index { get; }
        VirtualCloudHubButtonStack Stack { get; }

        /// <summary>
        /// Hides the base Type and converts it with ToVirtualCloudHubDisplayButtonType, so callers
        /// using this class get the display button type.
        /// </summary>
        public VirtualCloudHubDisplayButtonType Type
        {
            get
            {
                return base.Type.ToVirtualCloudHubDisplayButtonType();
            }
        }
        public bool HasMuteIcon
        {
            get
            {
                if (this is IVirtualCloudHubDisplayButtonStandardPage)
                {
                    // The left icon's item status holds the icon's number. It is parsed as an int,
                    // cast to the icon enum and described, and the mute test is whether the icon
                    // type's name ends in Muted. A non-numeric status makes int.Parse throw
                    // FormatException.
                    return ((CloudHubSettings.Icon)int.Parse(GetLeftIconElement().ItemStatus)).ToVirtualCloudHubIconDescription().IconType.ToString().EndsWith("Muted");
                }
                else
                {
                    throw new Exception("invalid display button type");
                }
            }
        }

        public VirtualCloudHubIconDescription GetLeftIconDescription()
        {
            // Decodes the icon the same way as HasMuteIcon but without a button type check, so it
            // runs on any display button page. The enum cast does not check that the number is a
            // defined icon.
            return ((CloudHubSettings.Icon)int.Parse(GetLeftIconElement().ItemStatus)).ToVirtualCloudHubIconDescription();
        }

        public VirtualCloudHubIconType GetLeftIconType()
        {
            return ((CloudHubSettings.Icon)int.Parse(GetLeftIconElement().ItemStatus)).ToVirtualCloudHubIconDescription().IconType;
        }

        public string GetLeftInfo()
        {
            if (this is IVirtualCloudHubDisplayButtonStandardPage)
            {
                var x = GetLeftInfoText();
                return x.Text;
            }
            else
            {
                throw new Exception("Invalid display button type");
            }
        }

        public System.Collections.Generic.List<VirtualCloudHubIconDescription> GetRightIconDescriptions()
        {
            // Always holds two entries, right icon 0 then right icon 1, each decoded the same way
            // as the left icon.
            return new System.Collections.Generic.List<VirtualCloudHubIconDescription> { ((CloudHubSettings.Icon)int.Parse(GetRightIcon0Element().ItemStatus)).ToVirtualCloudHubIconDescription(), ((CloudHubSettings.Icon)int.Parse(GetRightIcon1Element().ItemStatus)).ToVirtualCloudHubIconDescription() };
        }

        public System.Collections.Generic.List<VirtualCloudHubIconType> GetRightIconTypes()
        {
            // Keeps the order of GetRightIconDescriptions, so entry 0 is right icon 0.
            return GetRightIconDescriptions().Select((VirtualCloudHubIconDescription description) => description.IconType).ToList();
        }

        public string GetRightInfo()
        {
            if(this is IVirtualCloudHubDisplayButtonStandardPage)
            {
                return GetRightInfoText().Text;
            } else
            {
                throw new Exception("Invalid display button type");
            }
        }

        /// <summary>
        /// Reads Status as the plain display-button packet used by the colour reads.
        /// GetBlinkingUsbPacket reads the same string as the blinking packet shape instead.
        /// </summary>
        public CloudHubDisplayButtonSimplifiedUsbPacket GetUsbPacket()
        {
            return JsonConvert.DeserializeObject<CloudHubDisplayButtonSimplifiedUsbPacket>(Status) ?? throw new Exception("Could not deserialized button status");
        }

        public CloudHubDisplayBlinkingButtonSimplifiedUsbPacket GetBlinkingUsbPacket()
        {
            return JsonConvert.DeserializeObject<CloudHubDisplayBlinkingButtonSimplifiedUsbPacket>(Status) ?? throw new Exception("Could not deserialized button status");
        }

        /// <summary>
        /// Empty and Clear pages throw. Every other type returns the label text, which the label
        /// searches in the display page compare against.
        /// </summary>
        public string GetLabel()
        {
            if(this is IVirtualCloudHubDisplayButtonEmptyPage || this is IVirtualCloudHubDisplayButtonClearPage)
            {
                throw new Exception("Invalid display button type");
            }
            return GetButtonLabelText().Text;
        }
        public string GetDetail()
        {
            // Only Standard and History pages carry a detail text; every other type throws.
            if(this is IVirtualCloudHubDisplayButtonStandardPage || this is IVirtualCloudHubDisplayButtonHistoryPage)
            {
                return GetButtonDetailText().Text;
            } else
            {
                throw new Exception("Invalid display button type");
            }
        }

        /// <summary>
        /// The three colour reads share one guard, and each one deserialises Status again. Two
        /// calls can therefore see different states if the button changes in between.
        /// </summary>
        public CloudHubSettings.Color GetBackgroundColor()
        {
            if(this is IVirtualCloudHubDisplayButtonEmptyPage || this is IVirtualCloudHubDisplayButtonClearPage)
            {
                throw new Exception("Invalid display button type");
            }
            return GetUsbPacket().GetBackgroundColor();
        }
        public CloudHubSettings.Color GetTextColor()
        {
            if(this is IVirtualCloudHubDisplayButtonEmptyPage || this is IVirtualCloudHubDisplayButtonClearPage)
            {
                throw new Exception("Invalid display button type");
            }
            return GetUsbPacket().GetTextColor();
        }

        public CloudHubSettings.Color GetBorderColor()
        {
            if (this is IVirtualCloudHubDisplayButtonEmptyPage || this is IVirtualCloudHubDisplayButtonClearPage)
            {
                throw new Exception("Invalid display button type");
            }
            return GetUsbPacket().GetBorderColor();
        }
        /// <summary>
        /// Returns the blink rate in hertz as a byte, read from the blinking packet. Only Standard
        /// and Simple pages allow this read.
        /// </summary>
        public byte GetBlinkRate()
        {
            if(this is IVirtualCloudHubDisplayButtonStandardPage || this is IVirtualCloudHubDisplayButtonSimplePage)
            {
                return GetBlinkingUsbPacket().BlinkRateHz;
            }
            throw new Exception("Invalid display button type");
        }

        public CloudHubSettings.Color GetBlinkBackgroundColor()
        {
            if ( this is IVirtualCloudHubDisplayButtonStandardPage || this is IVirtualCloudHubDisplayButtonSimplePage) {
                return GetBlinkingUsbPacket().GetBlinkBackgroundColor();
            }
            throw new Exception("Invalid display button type");
        }
        /// <summary>
        /// Goes back through a new VirtualCloudHubPage, the display page for the stored display,
        /// and then GetButtonPage with the stored stack and index. The press therefore acts on the
        /// located button element.
        /// </summary>
        public IVirtualCloudHubButtonPage GetButton()
        {
            var vch = new VirtualCloudHubPage(WindowElement);
            var display = vch.GetDisplayPage(Display);
            return display.GetButtonPage(Stack, Index);

        }
        /// <summary>
        /// Returns this so calls can be chained, for example PressAndHold followed by Release on
        /// the same page.
        /// </summary>
        public IVirtualCloudHubDisplayButtonPage Press()
        {
            GetButton().Press();
            return this;
        }
        public IVirtualCloudHubDisplayButtonPage PressAndHold()
        {
            GetButton().PressAndHold();
            return this;
        }

        public IVirtualCloudHubDisplayButtonPage Release()
        {
            GetButton().Release();
            return this;
        }
    }

}
