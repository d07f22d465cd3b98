/*
 * Event arguments that carry one RejectMessage value to event handlers.
 */
using System;
using DrariRia.Dto;

namespace QuabeVia.Components.VirtualCtiRemoteControl
{
    public class SentRejectStatusMessageArgs : EventArgs
    {
        public RejectMessage RejectMessage { get; set; }
    }
}
