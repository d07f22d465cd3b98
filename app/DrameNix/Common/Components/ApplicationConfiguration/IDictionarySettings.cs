/*
 * Settings that round-trip through a string-to-string dictionary: ToDictionary writes it out and
 * Fill reads it back in.
 */
using System.Collections.Generic;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public interface IDictionarySettings
    {
        IDictionary<string, string> ToDictionary();
        void Fill(IDictionary<string, string> data);
    }
}
