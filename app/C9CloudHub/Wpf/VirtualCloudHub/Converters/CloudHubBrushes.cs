/*
 * Builds, once per process in the static constructor, a lookup from each packed integer color in
 * CloudHubSettings.Colors to a frozen WPF brush.
 */
using C9CloudHub.Contracts.Packets;
using DrameNix.Common.Converters;
using Newtonsoft.Json;

namespace C9CloudHub.Wpf.VirtualCloudHub.Converters
{
    public class CloudHubBrushes
    {
        public static System.Collections.Generic.Dictionary<int, System.Windows.Media.SolidColorBrush> Brushes;

        static CloudHubBrushes()
        {
            Brushes = new System.Collections.Generic.Dictionary<int, System.Windows.Media.SolidColorBrush>();
            foreach (var item in C9CloudHub.Contracts.CloudHubSettings.Colors)
            {
                var color = System.Drawing.Color.FromArgb((int)item.Value);
                // Only the R, G and B channels are copied, so any alpha byte in the packed value
                // is dropped and every brush is opaque.
                var mediaBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(color.R,color.G,color.B));
                // Freezing makes the brush immutable, so it can be shared across threads and
                // bindings.
                mediaBrush.Freeze();
                // The indexer is used rather than Add, so a repeated color value overwrites its
                // entry instead of throwing.
                Brushes[(int)item.Value] = mediaBrush;
            }
        }
    }
}
