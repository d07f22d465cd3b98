// Stand-in for System.Windows.Interactivity: triggers and their actions (TriggerBase, EventTrigger,
// TriggerAction, TriggerAction<T>, InvokeCommandAction), as the pages and the parts use them.
using System.Reflection;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A trigger runs its actions when it fires. Its actions are attached to the trigger's element.
    /// </summary>
    [ContentProperty("Actions")]
    public abstract class TriggerBase : Animatable, IAttachedObject
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
            "Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        protected TriggerBase()
        {
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions
        {
            get { return (TriggerActionCollection)GetValue(ActionsProperty); }
        }

        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            Actions.Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            Actions.Detach();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions)
            {
                action.CallInvoke(parameter);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// Fires when the element raises the event named by EventName, passing the event args on to
    /// its actions.
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        private static readonly MethodInfo OnEventMethod =
            typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);

        private EventInfo _eventInfo;
        private Delegate _eventHandler;

        public string EventName { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            // EventName has no default in this stub, so GetEvent(null) throws and a trigger
            // without a name fails to attach. System.Windows.Interactivity defaults EventName to
            // Loaded.
            _eventInfo = AssociatedObject.GetType().GetEvent(EventName);
            _eventHandler = Delegate.CreateDelegate(_eventInfo.EventHandlerType, this, OnEventMethod);
            _eventInfo.AddEventHandler(AssociatedObject, _eventHandler);
        }

        protected override void OnDetaching()
        {
            _eventInfo.RemoveEventHandler(AssociatedObject, _eventHandler);
            base.OnDetaching();
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }
    }

    public abstract class TriggerAction : Animatable, IAttachedObject
    {
        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        internal void CallInvoke(object parameter)
        {
            // Invoke runs unconditionally in this stub. In System.Windows.Interactivity,
            // CallInvoke runs it only while the action's IsEnabled is true, and this stub has no
            // IsEnabled property.
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    /// <summary>
    /// Runs the bound command when the trigger fires, if the command can execute.
    /// </summary>
    public sealed class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            var command = Command;
            // The trigger's parameter is ignored here and null is passed. The
            // System.Windows.Interactivity InvokeCommandAction passes its CommandParameter and can
            // also find the command by CommandName.
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
