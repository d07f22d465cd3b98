/*
 * Loads feature announcement content from a JSON file in a folder next to the assembly, prepares
 * each page for display, and decides whether to show it by comparing the app's major.minor version
 * and the JSON content version with the values cached when the user last dismissed it. Init must
 * run before FeatureAnnouncements is read, and SaveFeatureAnnouncement must run after Init has
 * loaded pages, because it reads the loaded version. Page text is split into styled runs by
 * scanning it character by character for simple tags such as <b> and <i>.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Prism.Mvvm;
using System.Windows;
using System;
using System.Text.RegularExpressions;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Models;
using System.Linq;

namespace QuabeVia.Components.FeatureAnnouncement
{
    public class FeatureAnnouncementService : BindableBase, IFeatureAnnouncementService
    {
        private readonly IApplicationParameters _applicationParameters;
        private readonly IApplicationSettingsCacheService _appCache;
        private readonly IAssemblyService _assemblyService;
        private readonly ISystemIOService _ioService;
        private readonly ILogService _logService;
        private readonly string _contentFolder;
        private const string ContentFolderName = @"Assets\FeatureContent";      
        private const string ContentFileName = "FeatureContent.json";
        /// <summary>
        /// Backs ValidFeatureAnnouncement, which raises change notification;
        /// DisplayFeatureAnnouncement does not.
        /// </summary>
        private bool _validFeatureAnnouncement;
        

        /// <summary>
        /// Maps tag names to format flags; matching is case-insensitive in GetFormat. "p" maps to
        /// Nothing, so its tags are removed from the text without changing the format. Short and
        /// long names map to the same flag.
        /// </summary>
        private Dictionary<string, TextFormatSection> _formatMapping =
            new Dictionary<string, TextFormatSection>
            {
                {"p",   TextFormatSection.Nothing},
                {"b",   TextFormatSection.Bold},
                {"bold",   TextFormatSection.Bold},
                {"i",   TextFormatSection.Italic},
                {"italic", TextFormatSection.Italic},
            };

        public FeatureAnnouncementService(
            IApplicationParameters applicationParameters,
            IApplicationSettingsCacheService appCache,
            IAssemblyService assemblyService,
            ISystemIOService ioService,
            ILogService logService)
        {
            _applicationParameters = applicationParameters;
            _appCache = appCache;
            _assemblyService = assemblyService;
            _ioService = ioService;
            _logService = logService;
            // The content folder is the assembly's directory plus Assets\FeatureContent.
            _contentFolder = _ioService.PathCombine(_ioService.PathGetDirectoryName(_assemblyService.GetLocation()), ContentFolderName);
        }

        public void Init()
        {
            var json = GetFeatureAnnouncements();
            // With no content or no pages, both flags are cleared and FeatureAnnouncements keeps
            // its previous value, which is null on a first call.
            if (json == null || !json.Pages.Any())
            {
                DisplayFeatureAnnouncement = false;
                ValidFeatureAnnouncement = false;
                return;
            }

            // Only pages with an image get ImageSrc and TextInlines; a page without an image keeps
            // TextInlines null.
            foreach (var page in json.Pages.Where(p => !string.IsNullOrWhiteSpace(p.Image)))
            {
                page.ImageSrc = _ioService.PathCombine(_contentFolder, page.Image).Replace('\\', '/'); 
                // ConvertText is an iterator, so the runs are computed each time the binding
                // enumerates TextInlines.
                page.TextInlines = ConvertText(page.Text);
            }
            FeatureAnnouncements = json;
            DisplayFeatureAnnouncement = ShouldDisplayFeatureAnnouncement(json);
            ValidFeatureAnnouncement = true;
        }

        private bool ShouldDisplayFeatureAnnouncement(FeatureAnnouncements json)
        {
            // Temporarily disable showing NUX if Automation Mode is enabled
            if (_applicationParameters.AutomationMode)
            {
                return false;
            }

            // A missing or unparsable cached app version counts as 0.0, so any release is treated
            // as newer.
            var currentVersion = new Version(0, 0);
            if (Version.TryParse(_appCache.LastFeatureVersionApp, out var outVersion))
            {
                currentVersion = outVersion;
            }

            var version = _assemblyService.GetProductVersionObject();

            if (json == null || version == null)
            {
                return false;
            }

            // Only major.minor of the product version is compared; build and revision are dropped.
            // CompareTo is positive when this release is newer than the cached one, zero when
            // equal, and negative when older. For example, product 3.2.5 against a cached "3.1"
            // gives 1.
            var isMajorDifferent = new Version(version.Major, version.Minor).CompareTo(currentVersion);
            var isFeatureUpdate = json.Version > _appCache.LastFeatureVersionJson ? 1 : 0;

            // The page is shown when the release is newer or the JSON version is higher than the
            // cached one. A release older than the cached one (-1) with newer content (+1) sums to
            // 0 and is not shown.
            if (isMajorDifferent + isFeatureUpdate <= 0 )
            {
                return false;
            }

            _logService.Kpi("Feature Announcement Displayed.");
            _logService.Info($"Feature Announcement Displayed. Ver: {version}/{json.Version}, Time: {DateTime.Now}", Loggers.FileSystem);
            return true;
        }

        private FeatureAnnouncements GetFeatureAnnouncements()
        {
            // Read and parse failures are not caught here and propagate out of Init. A file
            // containing only "null" gives null, which Init handles.
            return JsonConvert.DeserializeObject<FeatureAnnouncements>(_ioService.FileReadAllText(_ioService.PathCombine(_contentFolder, ContentFileName)));
        }

        /// <summary>
        /// Appends one character at a time and, after each character, lets GetFormat strip a tag
        /// that has just been completed and update the format. A run is emitted when the format
        /// changes or the text ends, and it uses the format in effect before the change. For
        /// example, "Hi &lt;b&gt;all&lt;/b&gt;" yields "Hi " (normal) and then "all" (heavy).
        /// Adjacent tags such as "&lt;b&gt;&lt;i&gt;" yield an empty run between them. Null or
        /// empty input yields nothing.
        /// </summary>
        private IEnumerable<TextFormat> ConvertText(string inputText)
        {
            var textPart = string.Empty;
            var remainingText = inputText;
            var format = TextFormatSection.Nothing; // Initalize, First pass is meaningless
            var lastFormat = TextFormatSection.Nothing;

            while (!string.IsNullOrEmpty(remainingText))
            {
                textPart += remainingText.Substring(0, 1);
                remainingText = remainingText.Substring(1);
                format = GetFormat(ref textPart, format);
                if (lastFormat != format || string.IsNullOrEmpty(remainingText))
                {
                    yield return new TextFormat {
                        RawText = textPart,
                        FontStyle = lastFormat.HasFlag(TextFormatSection.Italic) 
                            ? FontStyles.Italic : FontStyles.Normal,
                        FontWeight = 
                            lastFormat.HasFlag(TextFormatSection.Bold) 
                                ? FontWeights.Heavy 
                                : FontWeights.Normal
                    };

                    lastFormat = format;
                    textPart = string.Empty;
                }
            }
        }

        private TextFormatSection GetFormat(ref string textPart, TextFormatSection lastFormat)
        {
            foreach (var item in _formatMapping)
            {
                var beginTag = $"<{item.Key}>";
                if (textPart.EndsWith(beginTag, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Regex.Replace removes every occurrence of the tag in the pending text, not
                    // only the trailing one; the tag names contain no regex metacharacters.
                    textPart = Regex.Replace(textPart, beginTag, "", RegexOptions.IgnoreCase);
                    // Flags are combined, so nested tags accumulate, for example Bold|Italic, and
                    // a closing tag clears only its own flag.
                    lastFormat |= item.Value;
                }

                var endTag = $"</{item.Key}>";
                if (textPart.EndsWith(endTag, StringComparison.InvariantCultureIgnoreCase))
                {
                    textPart = Regex.Replace(textPart, endTag, "", RegexOptions.IgnoreCase);
                    lastFormat &= ~item.Value;
                }
            }

            return lastFormat;
        }

        /// <summary>
        /// Records the assembly's major.minor and the loaded JSON version so
        /// ShouldDisplayFeatureAnnouncement hides the same content next time. This uses the
        /// assembly version, whereas display is decided from the product version. It requires
        /// FeatureAnnouncements to be non-null.
        /// </summary>
        public void SaveFeatureAnnouncement(bool saveJson = false)
        {
            // Save Version of release on Update button
            var version = _assemblyService.GetAssemblyVersionObject();
            _appCache.LastFeatureVersionApp = new Version(version.Major, version.Minor).ToString();
            _appCache.LastFeatureVersionJson = FeatureAnnouncements.Version;
            _appCache.Save();

            // Used for Development, to save new JSON 
            if (!saveJson)
            {
                return;
            }

            // Writes the in-memory content back to FeatureContent.json as indented JSON, replacing
            // the file.
            var json = JsonConvert.SerializeObject(FeatureAnnouncements, Newtonsoft.Json.Formatting.Indented);
            _ioService.FileSave(_ioService.PathCombine(_contentFolder, ContentFileName), json);
        }

        public bool DisplayFeatureAnnouncement { get; internal set; }

        public bool ValidFeatureAnnouncement
        {
            get { return _validFeatureAnnouncement;}
            internal set { SetProperty(ref _validFeatureAnnouncement, value); }
        }

        /// <summary>
        /// Exact, case-sensitive comparison against two hosts; Uri.Authority includes a non-default
        /// port, and an authority with a port does not match.
        /// </summary>
        public bool AllowAuthority(string pathUriAuthority)
        {
            return pathUriAuthority == "support.vendor.example" || pathUriAuthority == "docs.vendor.example";
        }

        /// <summary>
        /// Set only by Init, and only when the file has at least one page.
        /// </summary>
        public FeatureAnnouncements FeatureAnnouncements { get; internal set; }
    }
}
