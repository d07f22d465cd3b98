/*
 * Holds a reference number and a free-text note, both plain strings.
 */
namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class DynamicGroupIntercomRejoin
    {
        public string C9RefNum { get; set; }
        public string Note { get; set; }
    }
}
