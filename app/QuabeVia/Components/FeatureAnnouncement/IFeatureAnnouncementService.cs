/*
 * Feature announcement service contract: Init, display and validity flags, an AllowAuthority check
 * on a URI authority string, and SaveFeatureAnnouncement, whose saveJson flag defaults to false.
 */
namespace QuabeVia.Components.FeatureAnnouncement
{
    public interface IFeatureAnnouncementService
    {
        void Init();

        void SaveFeatureAnnouncement(bool saveJson = false);

        bool DisplayFeatureAnnouncement { get; }

        bool ValidFeatureAnnouncement { get; }

        bool AllowAuthority(string pathUriAuthority);

        FeatureAnnouncements FeatureAnnouncements { get; }
    }
}
