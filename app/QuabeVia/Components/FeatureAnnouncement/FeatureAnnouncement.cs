/*
 * Defines the feature announcement content model: a root with a version number and pages read from
 * JSON, pages that also carry runtime-only display properties, runs of formatted text, and a
 * template selector that picks an image, animation or video template from a file extension.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Prism.Mvvm;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System;
using C9CallTypes.CloudDialTone.Contracts;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Models;
using Prism.Commands;
using MahApps.Metro.SimpleChildWindow;

namespace QuabeVia.Components.FeatureAnnouncement
{
    public class FeatureAnnouncementImageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SimpleImageTemplate { get; set; }
        public DataTemplate AnimationTemplate { get; set; }
        public DataTemplate VideoFileTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The item's ToString is treated as a file path, and its extension is taken without
            // the dot and lowercased. A null item or a path with no extension gives an empty
            // string and falls to the default case. For example, "intro.GIF" becomes "gif" and
            // selects AnimationTemplate.
            string extension = System.IO.Path.GetExtension(item?.ToString())?.TrimStart('.')?.ToLower() ?? string.Empty;

            switch (extension)
            {
                case "png":
                case "jpg":
                    return SimpleImageTemplate;
                case "gif":
                    return AnimationTemplate;
                case "mp4":
                case "mov":
                case "wmv":
                    return VideoFileTemplate;
                default:
                    // Any other extension, such as "jpeg" or "webm", gets no template from this
                    // selector.
                    return null;
            }
        }
    }

    [Serializable]
    public class FeatureAnnouncements
    {
        public int Version { get; set; }
        public IEnumerable<FeatureAnnouncementPage> Pages { get; set; }
    }

    [Serializable]
    public class FeatureAnnouncementPage : BindableBase
    {
        public string Image { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string TryItNow { get; set; }
        public string LearnMore { get; set; }
        /// <summary>
        /// These members are filled in at runtime by FeatureAnnouncementService.Init rather than
        /// read from the content file, so they are marked to be left out of data-contract
        /// serialization.
        /// </summary>
        [IgnoreDataMember]
        public IEnumerable<TextFormat> TextInlines { get; set; }
        [IgnoreDataMember]
        public string ImageSrc { get; set; }
        /// <summary>
        /// Backing field for IsSelected; the setter goes through SetProperty so bound navigation
        /// items update when the view model moves between pages.
        /// </summary>
        private bool _isSelected;
        [IgnoreDataMember]
        public bool IsSelected
        {
            get { return _isSelected;}
            set { SetProperty(ref _isSelected, value); }
        }
    }

    /// <summary>
    /// One run of page text with a single weight and style, as produced by
    /// FeatureAnnouncementService.ConvertText.
    /// </summary>
    public class TextFormat
    {
        public string RawText { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
    }
}
