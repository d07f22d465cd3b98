using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;


namespace DrameNix.Common.Automation
{
    /// <summary>
    /// Sets the control-name property for UI elements, 
    /// so that we can automate elements ans setting their properties directly 
    /// ex:grids, wrappanels, stackpanels etc
    /// </summary>
    public class CustomGenericUiElementAutomationPeer : UIElementAutomationPeer
    {
        /// <summary>
        /// Wraps any UIElement so that it shows up in the control view of the automation tree.
        /// </summary>
        public CustomGenericUiElementAutomationPeer(UIElement owner) : base(owner)
        {
            
        }

        protected override bool IsControlElementCore()
        {
            // Panels are normally excluded from the control view; returning true exposes them to
            // test tools.
            return true;
        }

    }

    /// <summary>
    /// Overrides all the core methods so that we can set the classname property for our testing purposes
    /// </summary>
    public class C9TextBlock : TextBlock
    {
        /// <summary>
        /// Reports the ClassName set on the owning C9TextBlock to automation, falling back to the
        /// default class name when ClassName is empty.
        /// </summary>
        private class CustomTextBlockAutomationPeer : TextBlockAutomationPeer
        {
            private readonly string _className;

            public CustomTextBlockAutomationPeer(TextBlock textBlock, string className) : base(textBlock)
            {
                _className = className;
            }

            protected override bool IsControlElementCore()
            {
                return true;
            }

            protected override string GetClassNameCore()
            {
                if (string.IsNullOrEmpty(_className))
                {
                    return base.GetClassNameCore();
                }
                else
                {
                    return _className;
                }
            }
        }

        public C9TextBlock()
        {
            // Applies the implicit TextBlock style explicitly, because a subclass would otherwise
            // not pick up the style keyed by the base type. FindResource throws if no such style
            // exists.
            this.Style = (Style)this.FindResource(typeof(TextBlock));
        }

        public string ClassName
        {
            get => (string)GetValue(ClassNameProperty);
            set => SetValue(ClassNameProperty, value);
        }

        public static readonly DependencyProperty ClassNameProperty = DependencyProperty.Register(nameof(ClassName), typeof(string), typeof(C9TextBlock), new FrameworkPropertyMetadata(string.Empty));

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // ClassName is read when the peer is created. WPF usually creates a peer once and
            // caches it, so a later change to ClassName may not be reported.
            return new CustomTextBlockAutomationPeer(this, ClassName);
        }
    }

    /// <summary>
    /// Overrides all the core methods so that we can set the classname property for our testing purposes
    /// </summary>
    public class C9ItemsControl : ItemsControl
    {
        private class CustomAutomationPeer : ItemsControlAutomationPeer
        {
            private readonly string _className;

            public CustomAutomationPeer(ItemsControl owner, string className) : base(owner)
            {
                _className = className;
            }

            protected override bool IsControlElementCore()
            {
                return true;
            }

            protected override string GetClassNameCore()
            {
                if (string.IsNullOrEmpty(_className))
                {
                    // Falls back to a fixed name instead of the base class name when ClassName is
                    // empty.
                    return "C9ItemsControl";
                }
                else
                {
                    return _className;
                }
            }

            protected override AutomationControlType GetAutomationControlTypeCore()
            {
                return AutomationControlType.List;
            }

            protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
            {
                // Every item is reported as a ListItem with one fixed class name, whatever the
                // item's type is.
                return new CustomItemAutomationPeer(item, this);
            }

            private class CustomItemAutomationPeer : ItemAutomationPeer
            {
                public CustomItemAutomationPeer(object item, ItemsControlAutomationPeer itemsControlAutomationPeer) : base(item, itemsControlAutomationPeer)
                {
                }

                protected override string GetClassNameCore()
                {
                    return "CustomItemAutomationPeer";
                }

                protected override AutomationControlType GetAutomationControlTypeCore()
                {
                    return AutomationControlType.ListItem;
                }
            }
        }

        public C9ItemsControl()
        {
            // Reapplies the implicit ItemsControl style for the same reason as in C9TextBlock.
            this.Style = (Style)this.FindResource(typeof(ItemsControl));
        }

        public string ClassName
        {
            get => (string)GetValue(ClassNameProperty);
            set => SetValue(ClassNameProperty, value);
        }

        public static readonly DependencyProperty ClassNameProperty = DependencyProperty.Register(nameof(ClassName), typeof(string), typeof(C9ItemsControl), new FrameworkPropertyMetadata(string.Empty));

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CustomAutomationPeer(this, ClassName);
        }
    }

    /// <summary>
    /// Overrides all the core methods so that we can set the classname property for our testing purposes
    /// </summary>
    public class C9StackPanel : StackPanel
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CustomGenericUiElementAutomationPeer(this);
        }
    }

    /// <summary>
    /// Overrides all the core methods so that we can set the classname property for our testing purposes
    /// </summary>
    public class C9WrapPanel : WrapPanel
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CustomGenericUiElementAutomationPeer(this);
        }
    }

    /// <summary>
    /// Overrides all the core methods so that we can set the classname property for our testing purposes
    /// </summary>
    public class C9Grid : Grid
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CustomGenericUiElementAutomationPeer(this);
        }
    }

    /// <summary>
    /// Overrides all the core methods so that we can set the classname property for our testing purposes
    /// </summary>
    public class C9Border : Border
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CustomGenericUiElementAutomationPeer(this);
        }
    }

    /// <summary>
    /// The class attached to each C9ToolTip, it intercepts the tooltip in the GetAutomationIdCore method, 
    /// returning the manually set AutomationId instead of the normal ToolTip
    /// </summary>
    public class C9ToolTip : ToolTip
    {
        public static readonly DependencyProperty AutomationIdProperty = DependencyProperty.Register(nameof(AutomationId), typeof(string), typeof(C9ToolTip), new FrameworkPropertyMetadata(string.Empty));

        private class CustomToolTipAutomationPeer : ToolTipAutomationPeer
        {
            private readonly string _automationId;

            public CustomToolTipAutomationPeer(ToolTip toolTip, string automationId) : base(toolTip)
            {
                _automationId = automationId;
            }

            protected override bool IsControlElementCore()
            {
                return true;
            }

            protected override string GetAutomationIdCore()
            {
                // Returns the AutomationId captured when the peer was created, replacing the id
                // the base peer would give, including an empty one.
                return _automationId;
            }
        }

        public string AutomationId
        {
            get => (string)GetValue(AutomationIdProperty);
            set => SetValue(AutomationIdProperty, value);
        }

        public C9ToolTip()
        {
            // Reapplies the implicit ToolTip style, which the subclass would otherwise not
            // receive.
            this.Style = (Style)this.FindResource(typeof(ToolTip));
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CustomToolTipAutomationPeer(this, AutomationId);
        }
    }

    /// <summary>
    /// Sets the control-name property for UI elements, 
    /// so that we can automate elements ans setting their properties directly 
    /// ex:Context Menu
    /// </summary>
    public class C9ContextMenu : ContextMenu
    {
        public C9ContextMenu()
        {
            // Reapplies the implicit ContextMenu style, which the subclass would otherwise not
            // receive.
            this.Style = (Style)this.FindResource(typeof(ContextMenu));
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The generic peer replaces the menu's own automation peer.
            return new CustomGenericUiElementAutomationPeer(this);
        }
    }
}
