// Stand-in for System.Windows.Interactivity: Behavior and Behavior<T>, as the parts' behaviours
// derive from them (AssociatedObject, OnAttached, OnDetaching).
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A Freezable, so that bindings on a behaviour in Interaction.Behaviors find the element's
    /// DataContext and named elements.
    /// </summary>
    public abstract class Behavior : Animatable, IAttachedObject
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

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
