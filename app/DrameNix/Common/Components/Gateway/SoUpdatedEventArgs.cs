/*
 * Event arguments that pass a SocketObject to the subscribers of an update event.
 */
using System;
using MineTra.Contracts.Gateway.Models;

namespace DrameNix.Common.Components.Gateway
{
   // Define the event class
   public class SoUpdatedEventArgs : EventArgs
   {
      public SocketObject SocketObject { get; set; }
   }
}
