/*
 * Three independent settable flags: subscribed, subscribing and reconnecting.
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
