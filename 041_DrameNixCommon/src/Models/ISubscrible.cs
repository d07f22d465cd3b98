/*
 * Three settable flags for the subscribed, subscribing and reconnecting states.
 */
namespace DrameNix.Common.Models
{
    public interface ISubscrible
    {
        bool Subscribed { get; set; }
        bool Subscribing { get; set; }
        bool Reconnecting { get; set; }
    }
}
