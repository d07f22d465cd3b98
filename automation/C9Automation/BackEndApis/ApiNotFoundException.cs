/*
 * An exception type that carries only a message and no other state.
 */
using System;
// ReSharper disable InconsistentNaming

namespace C9Automation.BackEndApis
{
    public class ApiNotFoundException : Exception
    {
        public ApiNotFoundException (string message) : base(message) { }
    }
}
