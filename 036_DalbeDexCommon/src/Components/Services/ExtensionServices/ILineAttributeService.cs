using System.Threading;
using DrameNix.Common.Components.Extension;

namespace DalbeDex.Common.Components.Services.ExtensionServices
{
  /// <summary>
  /// Supplies the display attributes of each line and builds ring pairings.
  /// </summary>
  public interface ILineAttributeService
  {
    /// <summary>
    /// Setting for subscribers to apply
    /// </summary>
    ILineAttributes DefaultSettings { get; }
    /// <summary>
    /// Setup service so it downloads and sets information based on user settings.
    /// </summary>
    System.Threading.Tasks.Task<bool> Setup(CancellationTokenSource tokenSource);
    /// <summary>
    /// Creates a list of pairings that MIWM or TS expects for the given extension
    /// </summary>
    string CreatePairings(string extension,string ringTone, string ringCadence);
    /// <summary>
    /// Gets the line attributes defined for the extension number.
    /// </summary>
    /// <remarks>
    /// This is used for display only. Do not mix with the actual Pbx configuration from Twilight Server.
    /// </remarks>
    ILineAttributes GetLineAttributesForExtension(string number);
  }
}
