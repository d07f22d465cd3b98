/*
 * Event arguments that carry one CallStatus value to event handlers.
 */
using System;
using DrariRia.Dto;

namespace QuabeVia.Components.VirtualCtiRemoteControl
{
    public class SentCallStatusMessageArgs : EventArgs
    {
        public CallStatus CallStatus { get; set; }
    }
}
