/*
 * Prism pub-sub event whose payload is a System.Type value.
 */
using System;
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class OpenChildWindow : PubSubEvent<Type>
    {
    }
}
