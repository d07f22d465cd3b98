/*
 * Drives one trader button in a UI automation window: it reads the button's type, status and
 * derived state, reads the text parts shown on it, and clicks, hovers, opens its context menu and
 * sets its volume. Every text accessor first checks which marker interface the concrete subclass
 * implements and throws a plain Exception when that button kind lacks the part, so callers must
 * know what kind of button they hold. Elements come from the base class's lookup methods on each
 * call, and type, status and state are re-read every time rather than cached. Actions that make UI
 * appear poll for up to 5000 ms at 100 ms intervals and throw when time runs out.
 */
namespace C9UIAutomation.PageObjects
{
    using System;
    using System.Collections.Generic;
    using DrameNix.Common.Automation;
    using Elements;

    /// <summary>
    /// Concrete subclasses decide which optional parts a button has by implementing the
    /// ITraderButtonHas* marker interfaces, and the members below test `this` against them.
    /// </summary>
    public abstract class TraderButtonPage : TraderButtonPageBase, ITraderButtonPage
    {
        /// <summary>
        /// Each subclass supplies its own key/value snapshot of the button's contents.
        /// </summary>
        public abstract Dictionary<string, string> GetData();

        protected TraderButtonPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        { }

        /// <summary>
        /// Converts the base class's raw type on each read, so it follows the live UI.
        /// </summary>
        public TraderButtonType Type => base.Type.ToTraderButtonType();
        public string Status => base.Status;
        /// <summary>
        /// State depends on both Status and Type, so the same status text can map to different
        /// states for different button types.
        /// </summary>
        public ButtonState State => Status.ToButtonState(Type);

        public bool IsEmpty
        {
            get
            {
                // Reads Type once so both comparisons use the same snapshot and the conversion
                // runs only once.
                var type = Type;

                return type == TraderButtonType.OnEmpty ||
                       type == TraderButtonType.OffEmpty;
            }
        }

        public string Label
        {
            get
            {
                // Label and ButtonLabel both return base.Label; they differ only in which marker
                // interface allows the read.
                if (this is ITraderButtonHasLabel)
                    return base.Label;

                throw new Exception("the button does not have a label");
            }
        }

        public string ButtonLabel
        {
            get
            {
                if (this is ITraderButtonHasButtonLabelText)
                    return base.Label;

                throw new Exception("the button does not have a ButtonLabel");
            }
        }

        public string ButtonContentText
        {
            get
            {
                if (this is ITraderButtonHasButtonContentText)
                    return GetButtonContentText().Text;

                throw new Exception("the button does not have a ButtonContent");
            }
        }

        public string DeviceText
        {
            get
            {
                if (this is ITraderButtonHasDeviceText)
                    return GetDeviceText().Text;

                throw new Exception("the button does not have Device text");
            }
        }

        public string BoxOnLabel
        {
            get
            {
                if (this is ITraderButtonHasBoxOnLabelText)
                    return GetBoxOnLabelText().Text;

                throw new Exception("the button does not have BoxOn Label");
            }
        }

        /// <summary>
        /// The interfaces are tested in the order Cdt, Intercom, RingDown, so if a subclass
        /// implements more than one, the first match wins.
        /// </summary>
        public string Priority
        {
            get
            {
                if (this is ITraderButtonHasCdtPriorityText)
                    return GetCdtPriorityText().Text;

                if (this is ITraderButtonHasIntercomPriorityText)
                    return GetIntercomPriorityText().Text;

                if (this is ITraderButtonHasRingDownPriorityText)
                    return GetRingDownPriorityText().Text;

                throw new Exception("the button does not have Priority");
            }
        }

        public bool IsPriorityDisplay
        {
            get
            {
                // Reads the element's ItemStatus, not its text. Only a value that bool.TryParse
                // accepts as true (such as "True") gives true; null, empty or any other text gives
                // false rather than throwing.
                if (this is ITraderButtonHasCdtPriorityText)
                    return bool.TryParse(GetCdtPriorityText().ItemStatus, out var result) && result;

                if (this is ITraderButtonHasIntercomPriorityText)
                    return bool.TryParse(GetIntercomPriorityText().ItemStatus, out var result) && result;

                if (this is ITraderButtonHasRingDownPriorityText)
                    return bool.TryParse(GetRingDownPriorityText().ItemStatus, out var result) && result;

                throw new Exception("the button does not have Priority");
            }
        }

        public string ExtensionNumber
        {
            get
            {
                if (this is ITraderButtonHasExtensionNumberText)
                    return GetExtensionNumberText().Text;

                throw new Exception("the button does not have Extension Number");
            }
        }

        public string InstanceId
        {
            get
            {
                if (this is ITraderButtonHasInstanceIdText)
                    return GetInstanceIdText().Text;

                throw new Exception("the button does not have Instance Id");
            }
        }

        public string Privacy
        {
            get
            {
                if (this is ITraderButtonHasCdtPrivacyText)
                    return GetCdtPrivacyText().Text;

                if (this is ITraderButtonHasRingDownPrivacyText)
                    return GetRingDownPrivacyText().Text;

                throw new Exception("the button does not have Privacy");
            }
        }

        public bool IsPrivacyDisplayed
        {
            get
            {
                // Same parsing rule as IsPriorityDisplay: only a parsable "true" status counts as
                // displayed, and the Cdt part is checked before the RingDown part.
                if (this is ITraderButtonHasCdtPrivacyText)
                    return bool.TryParse(GetCdtPrivacyText().ItemStatus, out var result) && result;

                if (this is ITraderButtonHasRingDownPrivacyText)
                    return bool.TryParse(GetRingDownPrivacyText().ItemStatus, out var result) && result;

                throw new Exception("the button does not have Privacy");
            }
        }

        public string ReceiveCallState
        {
            get
            {
                if (this is ITraderButtonHasGetReceiveCallStateText)
                    return GetReceiveCallStateText().Text;

                throw new Exception("the button does not have Received Call State");
            }
        }

        /// <summary>
        /// Unlike the accessors above, this has no marker-interface check, so it depends entirely
        /// on the base lookup finding the element.
        /// </summary>
        public string ArIdentifier => GetArIdentifierElement().ItemStatus;

        #region ContextMenu

        public bool IsContextPanelOpened()
        {
            // True only when the lookup succeeds and the panel reports Displayed; the property
            // pattern also yields false for a null panel.
            return TryGetContextPanelElement(out var contextPanel) && contextPanel is { Displayed: true };
        }

        #endregion

        public string GetEmptyButtonPlusTextToolTip() => GetEmptyButtonPlusText().HelpText;

        /// <summary>
        /// Returns this so calls can be chained; ReleaseCall goes through this virtual method, so
        /// an override also changes how calls are released.
        /// </summary>
        public virtual ITraderButtonPage Click()
        {
            GetMainButtonAreaElement().Click();

            return this;
        }

        /// <summary>
        /// ClickAndHold leaves the pointer pressed on the main area; Release must follow to end the
        /// hold.
        /// </summary>
        public ITraderButtonPage ClickAndHold()
        {
            GetMainButtonAreaElement().ClickAndHold();

            return this;
        }

        public ITraderButtonPage Release()
        {
            GetMainButtonAreaElement().Release();

            return this;
        }

        public ITraderButtonPage ReleaseCall()
        {
            // The switch acts on the state read once at entry; it is not re-read between cases.
            switch (State)
            {
                case ButtonState.OffHold:
                    // A held call takes two clicks: the first resumes it, then the state is polled
                    // until it leaves OffHold, and only then does the second click release it. For
                    // example: OffHold, Click, state changes within 5000 ms, Click.
                    Click();

                    // when the call is on hold, the button may take a short period to resume
                    if (!Utils.IsTrueBeforeAttempts(() => State != ButtonState.OffHold, 5000, 100))
                    {
                        throw new Exception("The button did not resume from hold");
                    }

                    Click();

                    break;

                case ButtonState.OffAlerting:
                case ButtonState.OffOnHook:
                case ButtonState.OffOnHold:
                case ButtonState.OffEmpty:
                case ButtonState.OffConnecting:
                case ButtonState.OffTrouble:
                    // Each of these states is released with a single click.
                    Click();

                    break;

                case ButtonState.Unknown:
                case ButtonState.OnOnHook:
                case ButtonState.OnAlerting:
                case ButtonState.OnOnHold:
                case ButtonState.OnEmpty:
                case ButtonState.OnConnecting:
                case ButtonState.OnTrouble:
                case ButtonState.OnBoxOn:
                case ButtonState.OffBoxOn:
                case ButtonState.GpiInactive:
                case ButtonState.GpiActive:
                case ButtonState.On:
                case ButtonState.Off:
                case ButtonState.OnCallProgress:
                case ButtonState.OffCallProgress:
                    // In these states the method clicks nothing and returns without changing the
                    // button.
                    break;

                default:
                    // Reached only for a ButtonState value not listed in any case above.
                    throw new ArgumentOutOfRangeException();
            }

            return this;
        }

        public void ContextClick()
        {
            GetMainButtonAreaElement().ContextClick();

            // Waits until the panel is found and displayed, since it may not appear at the moment
            // of the click.
            if (!Utils.IsTrueBeforeAttempts(IsContextPanelOpened, 5000, 100))
            {
                throw new Exception("The button context menu did not open");
            }
        }

        public void MovePointerToButton() => GetButton().MoveToElement();

        public void MovePointerAwayFromButton()
        {
            // Targets the point one pixel up and one pixel left of the button's top-left corner,
            // just outside its area. For example, a rectangle with Left 200 and Top 50 gives the
            // point (199, 49).
            var rect = GetButton().BoundingRect;

            new Actions(WindowElement.InputMode)
                .MoveTo(new System.Drawing.Point(rect.Left - 1, rect.Top - 1))
                .Perform();
        }

        public ButtonState GetState() => State;

        public string GetStatus() => Status;

        public TraderButtonType GetTraderButtonType() => Type;

        public ITraderButtonContextPanelPage OpenContextMenu()
        {
            if (!(this is ITraderButtonHasContextMenu))
                throw new Exception("The button does not have a context menu");

            // Right-clicks the whole button element, whereas ContextClick right-clicks only the
            // main button area.
            GetButton().ContextClick();

            ITraderButtonContextPanelPage result = null;

            const string commonErrMsg = "The context menu did not open";

            // Each poll builds a fresh panel page. Any exception during lookup counts as not yet
            // open, and result keeps the value from the last attempt.
            if (!Utils.IsTrueBeforeTimeOut(() =>
                {
                    try
                    {
                        result = new TraderButtonContextPanelPage(WindowElement)
                            .GetContextPanelPage();

                        return result.IsDisplayed;
                    }
                    catch
                    {
                        return false;
                    }
                }, 5000, 100)
                || result == null)
            {
                throw new Exception(commonErrMsg);
            }

            return result;
        }

        public ITraderButtonContextPanelPage GetContextMenu()
        {
            if (!(this is ITraderButtonHasContextMenu))
                throw new Exception("The button does not have a context menu");

            // Does not open the panel itself: the panel must already be open, for example after
            // ContextClick or OpenContextMenu.
            if (!IsContextPanelOpened())
                throw new Exception("the context panel is not opened");

            return new TraderButtonContextPanelPage(WindowElement).GetContextPanelPage();
        }

        public ITraderButtonContextButtonPage GetContextButton()
        {
            // A successful lookup is not enough; the element must also be non-null.
            // HasContextButton additionally requires it to be displayed.
            if (TryGetContextButtonElement(out var element) &&
                element != null)
            {
                return new TraderButtonContextButtonPage(WindowElement, element);
            }

            throw new Exception("The Trader button does not have a context button");
        }

        public bool HasContextButton()
        {
            return TryGetContextButtonElement(out var element) && element != null && element.Displayed;
        }

        public bool IsMuteIconVisible()
        {
            if (!(this is ITraderButtonHasVolumeControls))
                throw new Exception("the Trader button does not have volume controls");

            // An exact, case-sensitive comparison: any ItemStatus other than "Visible", including
            // null, gives false.
            return GetMutedIconElement().ItemStatus == "Visible";
        }

        /// <summary>
        /// The default slider control type sets the range value; the two wrappers below pin it to mouse click
        /// or mouse drag.
        /// </summary>
        public void SetVolume(int level, SliderControlType sliderControlType = SliderControlType.UiAutomation)
        {
            if (!(this is ITraderButtonHasVolumeControls))
                throw new Exception("the Trader button does not have volume controls");

            // Each volume method hovers the button before it reads or sets the slider, and keeps
            // that order.
            MovePointerToButton();

            // Passes the slider type through; with the UiAutomation default, the value is set
            // directly rather than with pointer input.
            GetVolumeSlider().SetValue(level, sliderControlType);
        }

        public void SetVolumeWithMouseClick(int level) => SetVolume(level, SliderControlType.PointerClick);

        public void SetVolumeWithMouseDrag(int level) => SetVolume(level, SliderControlType.PointerDrag);

        public int GetVolume()
        {
            if (!(this is ITraderButtonHasVolumeControls))
                throw new Exception("the Trader button does not have volume controls");

            MovePointerToButton();

            // Returns the slider's current value as it reads after the hover.
            return GetVolumeSlider().Value;
        }

        public int GetMinimumVolume()
        {
            if (!(this is ITraderButtonHasVolumeControls))
                throw new Exception("the Trader button does not have volume controls");

            MovePointerToButton();

            return GetVolumeSlider().MinimumValue;
        }

        public int GetMaximumVolume()
        {
            if (!(this is ITraderButtonHasVolumeControls))
                throw new Exception("the Trader button does not have volume controls");

            MovePointerToButton();

            return GetVolumeSlider().MaximumValue;
        }

        /// <summary>
        /// Delegates to the base class's settings page and does not check for a marker interface.
        /// </summary>
        public ITraderButtonSettingsPage GetAdvancedSettingsPage() => GetTraderButtonSettingsPageBase()
            .GetAdvancedSettingsPage();

        /// <summary>
        /// Reports the enabled flag of the whole button element, not of the main area that Click
        /// uses.
        /// </summary>
        public bool IsEnabled() => GetButton().IsEnabled;
    }
}
