/*
 * Picks the data template for a feature-announcement media item from the file extension of the
 * item's string form: png and jpg get the still-image template, gif the animation template, and
 * mp4, mov or wmv the video template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace QuabeVia.Components.FeatureAnnouncement
{
    public class FeatureAnnouncementImageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SimpleImageTemplate { get; set; }
        public DataTemplate AnimationTemplate { get; set; }
        public DataTemplate VideoFileTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item or a name with no extension becomes an empty string and falls through to
            // null; case is ignored, e.g. "Intro.GIF" becomes "gif".
            var ext = Path.GetExtension(item?.ToString())?.TrimStart('.')?.ToLower() ?? string.Empty;

            if (ext == "png" || ext == "jpg")
            {
                return SimpleImageTemplate;
            }

            if (ext == "gif")
            {
                return AnimationTemplate;
            }

            if (ext == "mp4" || ext == "mov" || ext == "wmv")
            {
                return VideoFileTemplate;
            }

            return null;
        }
    }
}
