/*
 * Declares the Sfu service: log on and log off, enable Sfu buttons by reference numbers, and
 * update the Sfu for a list of references.
 */
using System;
using System.Collections.Generic;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.CloudSFU
{
    public interface ISfuService
    {
        void SetEnabledSfuButtons(params string[] c9RefNums);
        void LogOn();
        void Logoff();
        /// <summary>
        /// The Action passed in is the step to run after the update.
        /// </summary>
        void UpdateSfu(IList<string> c9refs, Action postUpdateSfuAction);
    }
}
