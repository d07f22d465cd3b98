/*
 * Base for slider wrappers: it reads the current, minimum and maximum range values and moves the
 * slider to a target by one of six strategies. Five are input actions that subclasses build and
 * SetValue runs with Perform; the sixth sets the range value directly. Helper getters find the
 * thumb and repeat buttons by automation id relative to this slider, for subclasses to drive.
 */
using System;
using System.Windows.Automation;
using DrameNix.Common.Automation;
using C9UIAutomation.Constants;
using static System.Math;

namespace C9UIAutomation.Elements
{
    public abstract class SliderElement : Element, ISliderElement
    {
        /// <summary>
        /// Offset for each drag move in the pointer-drag strategy; defaults to 3.
        /// </summary>
        public int MouseMoveStep { get; set; } = 3;

        protected SliderElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS)
          : base(locator, timeOutMilliSeconds)
        {
        }

        public int Value
        {
            get
            {
                if (AutomationElement == null)
                    throw new Exception("no underlying Windows element");

                // Casting to int drops any fractional part of the range value.
                return (int)RangeValue;
            }
        }

        public int MaximumValue => (int)RangeMaximum;

        public int MinimumValue => (int)RangeMinimum;

        /// <summary>
        /// Every strategy works toward the target clamped to the slider range; the default one
        /// sets that range value directly.
        /// </summary>
        public void SetValue(int value, SliderControlType controlType = SliderControlType.UiAutomation)
        {
            if (AutomationElement == null)
                throw new Exception("no underlying Windows element");

            // With a range of 0 to 100, 150 becomes Min(100, Max(0, 150)) = 100, and -5 becomes 0.
            var bouncedValue = Min(MaximumValue, Max(MinimumValue, value));

            // Returning here sends no input at all when the slider already sits on the clamped
            // target.
            if (Value == bouncedValue)
                return;

            switch (controlType)
            {
                case SliderControlType.Keyboard:
                    KeyboardAction(bouncedValue).Perform();
                    break;
                case SliderControlType.RepeatButton:
                    ButtonAction(bouncedValue).Perform();
                    break;
                case SliderControlType.PointerClick:
                    PointerClickAction(bouncedValue).Perform();
                    break;
                case SliderControlType.PointerDrag:
                    PointerDragAction(bouncedValue).Perform();
                    break;
                case SliderControlType.MouseWheel:
                    MouseWheelAction(bouncedValue).Perform();
                    break;
                // SliderControlType.UiAutomation and any other unlisted value end up here.
                default:
                    RangeSetValue(bouncedValue);
                    break;
            }
        }

        protected abstract IAction KeyboardAction(int targetValue);

        protected abstract IAction ButtonAction(int targetValue);

        protected abstract IAction PointerClickAction(int targetValue);

        protected abstract IAction PointerDragAction(int targetValue);

        protected abstract IAction MouseWheelAction(int targetValue);

        /// <summary>
        /// The pointer-drag strategy presses and holds this thumb.
        /// </summary>
        protected IButtonElement GetThumbButton()
        {
            return ElementFactory<IButtonElement>.CreateElement(Locate.ByAutomationId("Thumb", ReferenceType.Relative, this), TimeOuts.ElementTimeOutMilliseconds);
        }

        protected IRepeatButtonElement GetR1Button()
        {
            return ElementFactory<IRepeatButtonElement>.CreateElement(Locate.ByAutomationId("R1", ReferenceType.Relative, this), TimeOuts.ElementTimeOutMilliseconds);
        }

        protected IRepeatButtonElement GetR2Button()
        {
            return ElementFactory<IRepeatButtonElement>.CreateElement(Locate.ByAutomationId("R2", ReferenceType.Relative, this), TimeOuts.ElementTimeOutMilliseconds);
        }

        /// <summary>
        /// VerticalSliderElement clicks this button to raise the value and R1 to lower it.
        /// </summary>
        protected IRepeatButtonElement GetLargeIncreaseButton()
        {
            return ElementFactory<IRepeatButtonElement>.CreateElement(Locate.ByAutomationId("IncreaseLarge", ReferenceType.Relative, this), TimeOuts.ElementTimeOutMilliseconds);
        }
    }
}
