// Stand-in for System.Windows.Interactivity: the attached collections Interaction.Behaviors and
// Interaction.Triggers. Setting a collection on an element attaches it, and with it every item.
namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        // Registered under other names than "Behaviors" and "Triggers", so that the XAML reader
        // reaches the collections through GetBehaviors and GetTriggers, which create them.
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "AttachedBehaviors", typeof(BehaviorCollection), typeof(Interaction),
            new FrameworkPropertyMetadata(null, OnCollectionChanged));

        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "AttachedTriggers", typeof(TriggerCollection), typeof(Interaction),
            new FrameworkPropertyMetadata(null, OnCollectionChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }

        private static void OnCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as IAttachedObject)?.Detach();
            (e.NewValue as IAttachedObject)?.Attach(d);
        }
    }
}
