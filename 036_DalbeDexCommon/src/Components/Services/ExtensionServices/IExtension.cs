using DrariRia.Dto;
using DrameNix.Common.Components.Extension;

namespace DalbeDex.Common.Components.Services.ExtensionServices
{
  /// <summary>
  /// A user's line with its attributes, roles and divert state.
  /// </summary>
  public interface IExtension : ILineAttributes
  {
    /// <summary>
    /// Number of appearance defined in attributes
    /// </summary>
    int NumberOfAppearance { get; }
    /// <summary>
    /// Line position of the extension.
    /// </summary>
    int Line { get; set; }
    /// <summary>
    /// Denotes whether or not the extension is assigned as a voicemail line.
    /// </summary>
    bool IsVoiceMail { get; set; }
    /// <summary>
    /// Denotes the pilot number if this extension is part of a hunt group
    /// </summary>
    string PilotNumber { get; set; }
    /// <summary>
    /// Whether or not the extension has any messages waiting.
    /// </summary>
    bool IsMessageWaiting { get; set; }
    /// <summary>
    /// Whether or not the extension is the primary for the user.
    /// There can be only ONE primary extension per user.    
    /// </summary>
    bool IsPrimary { get; set; }
    /// <summary>
    /// Determines if the extension is in the process of diverting.
    /// </summary>
    bool IsDiverting { get; set; }
    /// <summary>
    /// Determines if the extension is currently diverted.
    /// </summary>
    bool IsDiverted { get; set; }
    /// <summary>
    /// Determines if the extension can be diverted.
    /// </summary>
    bool IsDivertible { get; set; }
    /// <summary>
    /// Determines if the extension is divertable by you. Separate from admin divert.
    /// </summary>
    bool IsDivertibleByYou { get; set; } 
    /// <summary>
    /// The number to which the extension is diverted. Only set if IsDiverted is true.
    /// </summary>
    string DivertTarget { get; set; }
    /// <summary>
    /// Label shown on the extension's button.
    /// </summary>
    string ButtonLabel { get; set; }
    /// <summary>
    /// The display name
    /// </summary>
    string DisplayName { get; set; }
    /// <summary>
    /// The number of the extension
    /// </summary>
    string Number { get; set; }
    /// <summary>
    /// Determines if the extension can dial out
    /// </summary>
    bool IsOutboundChannel { get; set; }
    /// <summary>
    /// Determines if the extension is registered
    /// </summary>
    bool IsRegistered { get; set; } 
    /// <summary>
    /// For shared lines. Which line appearance id does this extension have outbound/inbound.
    /// </summary>
    int FirmLineId { get; set; }
    /// <summary>
    /// For shared lines. Instance/appearance display name.
    /// </summary>
    string FirmDisplayName { get; set; }
    /// <summary>
    /// Whether the extension's button board may float.
    /// </summary>
    bool AllowFloat { get; set; }

    /// <summary>
    /// Creates a transferable DTO from this extension
    /// </summary>
    ExtensionInfo ToDto();

    /// <summary>
    /// DTO form of the extension, like the one ToDto returns.
    /// </summary>
    ExtensionInfo ExtensionInfo { get; }
  }
}
