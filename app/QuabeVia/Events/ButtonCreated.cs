/*
 * Prism pub-sub event whose payload is a CreatedButton instance.
 */
using DrameNix.Common.Components.Pagination;
using Prism.Events;

namespace QuabeVia.Events
{
    public class ButtonCreated : PubSubEvent<CreatedButton>
    {
    }
}
