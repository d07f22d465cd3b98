/*
 * A hoot button subscriber with a first name, a last name and whether they are a talker.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IHootButtonSubscriber
    {
        bool IsTalker { get; }
        string FirstName { get; }
        string LastName { get; }
    }
}
