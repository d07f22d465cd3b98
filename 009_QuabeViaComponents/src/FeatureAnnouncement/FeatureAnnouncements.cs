/*
 * Serializable container that pairs a version number with the announcement pages it carries.
 */
using System.Collections.Generic;

namespace QuabeVia.Components.FeatureAnnouncement
{
    [System.Serializable]
    public class FeatureAnnouncements
    {
        public int Version { get; set; }
        public IEnumerable<FeatureAnnouncementPage> Pages { get; set; }
    }
}
