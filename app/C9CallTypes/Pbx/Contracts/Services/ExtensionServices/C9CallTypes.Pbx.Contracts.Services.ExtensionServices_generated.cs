namespace C9CallTypes.Pbx.Contracts.Services.ExtensionServices
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using C9CallTypes.Pbx.Contracts.Services.PbxServices;
    using DrariRia.Dto;
    using DrameNix.Common.Components.Extension;


    /// <summary>
    /// Defines operations for an extension.
    /// </summary>
    public partial interface IExtension : ILineAttributes
    {
        /// <summary>
        /// Number of appearances configured for this extension.
        /// </summary>
        int NumberOfAppearance { get; }

        /// <summary>
        /// Line number of the extension; it matches ISipCallInfo.Line.
        /// </summary>
        int Line { get; set; }

        /// <summary>
        /// Marks the extension as voicemail; PilotNumber is then its access number.
        /// </summary>
        bool IsVoiceMail { get; set; }
        /// <summary>
        /// Gets or sets the PilotNumber (type string).
        /// </summary>
        string PilotNumber { get; set; }

        /// <summary>
        /// IsMessageWaiting is set when voicemail is waiting. IsPrimary marks the primary extension
        /// that registration requires (see NoPrimaryExtension).
        /// </summary>
        bool IsMessageWaiting { get; set; }
        bool IsPrimary { get; set; }
        /// <summary>
        /// Gets or sets the IsDiverting (type bool).
        /// </summary>
        bool IsDiverting { get; set; }

        /// <summary>
        /// Gets or sets the IsDiverted (type bool).  Indicates whether the configured target is currently diverting.
        /// </summary>
        bool IsDiverted { get; set; }

        /// <summary>
        /// Gets or sets the IsDivertible (type bool). Indicates whether the extension has diverting enabled in the configuration.
        /// </summary>
        bool IsDivertible { get; set; }

        /// <summary>
        /// Gets or sets the IsDivertibleByYou (type bool).
        /// </summary>
        bool IsDivertibleByYou { get; set; }
        /// <summary>
        /// Gets or sets the DivertTarget (type string).
        /// </summary>
        string DivertTarget { get; set; }

        /// <summary>
        /// Text shown on the button for this extension.
        /// </summary>
        string ButtonLabel { get; set; }
        /// <summary>
        /// Gets or sets the DisplayName (type string).
        /// </summary>
        string DisplayName { get; set; }
        /// <summary>
        /// Gets or sets the Number (type string).
        /// </summary>
        string Number { get; set; }

        /// <summary>
        /// Gets or sets whether the extension is a default outbound channel
        /// </summary>
        bool IsOutboundChannel { get; set; }

        /// <summary>
        /// Whether the extension is currently registered with the phone system.
        /// </summary>
        bool IsRegistered { get; set; }

        /// <summary>
        /// Gets or sets the extension key.
        /// </summary>
        int FirmLineId { get; set; }

        /// <summary>
        /// Gets or sets the customer defined name that appears next to the appeared extension button.
        /// </summary>
        string FirmDisplayName { get; set; }

        /// <summary>
        /// Whether calls on this extension may float; it mirrors IPbxExtensionViewModel.AllowFloat.
        /// </summary>
        bool AllowFloat { get; set; }

        /// <summary>
        /// Key for the extension in lookups.
        /// </summary>
        string Key { get; }
        /// <summary>Gets the name (read-only type system.string).</summary>
        string Name { get; }
        /// <summary>Gets the DTO extension.</summary>
        ExtensionInfo ToDto();
        /// <summary>
        /// DTO form of the extension. ToDto also returns this type.
        /// </summary>
        ExtensionInfo ExtensionInfo { get; }
    }

    /// <summary>
    /// Defines a service for managing extensions.
    /// </summary>
    public partial interface IExtensionService
    {
        /// <summary>
        /// Reports whether any extension has messages waiting.
        /// </summary>
        event Action<bool> AreMessagesWaiting;

        /// <summary>
        /// Reports message-waiting for one extension; the bool is the waiting flag and the int is a
        /// count.
        /// </summary>
        event Action<string, bool, int> MessageWaiting;

        /// <summary>
        /// All of the user's extensions, observable for binding. OutboundExtensions is the subset
        /// that can place calls.
        /// </summary>
        ObservableCollection<IExtension> UserExtensions { get; }

        IEnumerable<IExtension> OutboundExtensions { get; }

        /// <summary>
        /// Raised with the list of extensions that have registered.
        /// </summary>
        event Action<List<IExtension>> RegisteredExtensions;

        /// <summary>
        /// Raised when a registration attempt finishes, with whether it succeeded.
        /// </summary>
        event RegisterTaskCompleted OnRegistrationCompleted;

        /// <summary>
        /// Releases the service; TearDown is its lifecycle counterpart.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Returns the divert target number of the extension. HasExtensionsRegistered reports
        /// whether any extension is registered.
        /// </summary>
        string GetDivertToNumber(string extension);
        bool HasExtensionsRegistered();

        /// <summary>
        /// Loads the extensions.
        /// </summary>
        void LoadExtensions();

        /// <summary>
        /// Sets up this instance.
        /// </summary>
        void Setup();

        /// <summary>
        /// Tears down this instance.
        /// </summary>
        void TearDown();

        /// <summary>
        /// Registers the extensions, or unregisters them when doRegister is false; cancel through
        /// the token source. The result can ask for a retry.
        /// </summary>
        Task<IPbxStepRegistrationResult> Register(System.Threading.CancellationTokenSource cancellationTokenSource, bool doRegister = true);

        /// <summary>
        /// Turns divert on or off for the extension and returns whether the request was accepted.
        /// </summary>
        bool TryDivertExtension(string extension, bool doDivert);

        /// <summary>
        /// Unregisters the extensions; tearDown is passed through for a full shutdown.
        /// </summary>
        void UnRegister(bool tearDown);
    }

    public partial interface ILineAttributeService
    {
        /// <summary>
        /// Line attributes used when an extension has none of its own.
        /// </summary>
        ILineAttributes DefaultSettings { get; }

        /// <summary>
        /// Loads line attributes; the result reports success and the token source allows
        /// cancellation.
        /// </summary>
        Task<bool> Setup(System.Threading.CancellationTokenSource tokenSource);

        /// <summary>
        /// Builds the pairing string from the extension, ring tone and ring cadence.
        /// </summary>
        string CreatePairings(string extension, string ringTone, string ringCadence);

        /// <summary>
        /// Returns the attributes for an extension number.
        /// </summary>
        ILineAttributes GetLineAttributesForExtension(string number);
    }

    /// <summary>
    /// Callback shape for OnRegistrationCompleted.
    /// </summary>
    public delegate void RegisterTaskCompleted(bool isSuccessful);
}
