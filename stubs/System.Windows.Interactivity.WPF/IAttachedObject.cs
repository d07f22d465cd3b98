// Stand-in for System.Windows.Interactivity: what behaviours, triggers and actions share, being
// attached to one element at a time.
namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        void Attach(DependencyObject dependencyObject);

        void Detach();
    }
}
