/*
 * Per-button configuration that maps to JSON through Newtonsoft.Json and binds to views through
 * Prism's BindableBase. Properties with a backing field go through SetProperty and raise change
 * notifications, while the plain auto-properties further down do not. C9RefNum and Ip ignore null
 * assignments, and the constructor starts every button with an empty Talkers list and a centred
 * speaker position.
 */
using System.Collections.Generic;
using System.ComponentModel;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace DrameNix.Common.Components.Gateway
{
    public class ButtonArr : BindableBase, IButtonArr
    {
        /// <summary>
        /// Default speaker position set by the constructor; nothing here limits SpeakerPosition to
        /// any range.
        /// </summary>
        private const int CENTRE = 1;
        private bool _intercoMuteExcluded;

        private string _buttonLabel;
        private bool _isSelectable;
        private string _c9RefNum;
        private int _speakerPosition;
        private bool _isTalker;
        private string _ip;
        private int _port;
        private Hoot _hoot;
        private bool _float;
        private bool _popup;
        private bool _priority;
        private float _ringToneVolume;
        private bool _isLatching;
        private int _counterPartyFirmId;

        /// <summary>
        /// Gives every new instance, whether built in code or by a deserializer using this
        /// constructor, an empty Talkers list to add to and SpeakerPosition 1.
        /// </summary>
        public ButtonArr()
        {
            Talkers = new List<Talker>();
            SpeakerPosition = CENTRE;
        }

        /// <summary>
        /// Unique Id per button
        /// </summary>
        public int Id { get; set; }
        public int ButtonNumber { get; set; }

        /// <summary>
        /// Trader headset / handset options
        /// </summary>
        public AudioDevicePreferred AudioDevicePreferred { get; set; }

        public Hoot Hoot
        {
            get => _hoot;
            set => SetProperty(ref _hoot, value);
        }

        /// <summary>
        /// The speaker position
        /// </summary>
        public int SpeakerPosition
        {
            get => _speakerPosition;
            // SetProperty stores the value and raises PropertyChanged only when it differs from
            // the current one; every property backed by a field here works this way.
            set => SetProperty(ref _speakerPosition, value);
        }

        public string ButtonLabel
        {
            get => _buttonLabel;
            set => SetProperty(ref _buttonLabel, value);
        }

        public bool IntercomMuteExcluded
        {
            get => _intercoMuteExcluded;
            set => SetProperty(ref _intercoMuteExcluded, value);
        }

        public bool IsSelectable
        {
            get => _isSelectable;
            set => SetProperty(ref _isSelectable, value);
        }

        public string C9RefNum
        {
            get => _c9RefNum;
            // A null assignment is dropped and the previous value kept, so setting null cannot
            // clear the reference number, while an empty string is still accepted.
            set
            {
                if (value != null)
                {
                    SetProperty(ref _c9RefNum, value);
                }
            }
        }

        public bool IsTalker
        {
            get => _isTalker;
            set => SetProperty(ref _isTalker, value);
        }

        public string Ip
        {
            get => _ip;
            // Same null rule as C9RefNum: assigning null leaves the old address in place.
            set
            {
                if (value != null)
                {
                    SetProperty(ref _ip, value);
                }
            }
        }
        public int CounterPartyFirmId
        {
            get => _counterPartyFirmId;
            set => SetProperty(ref _counterPartyFirmId, value);
        }

        public int Port
        {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        public bool AllowFloat
        {
            get => _float;
            set => SetProperty(ref _float, value);
        }

        /// <summary>
        /// Maps to the JSON key allowPopUp instead of the property's own name.
        /// </summary>
        [JsonProperty("allowPopUp")]
        public bool AllowPopupNotification
        {
            get => _popup;
            set => SetProperty(ref _popup, value);
        }

        public bool Priority
        {
            get => _priority;
            set => SetProperty(ref _priority, value);
        }

        public bool IsLatching
        {
            get => _isLatching;
            set => SetProperty(ref _isLatching, value);
        }

        public float RingToneVolume
        {
            get => _ringToneVolume;
            set => SetProperty(ref _ringToneVolume, value);
        }

        /// <summary>
        /// Settable, so code or JSON holding a null list can replace the list the constructor made;
        /// this and the auto-properties below raise no PropertyChanged when changed, so bound views
        /// do not refresh on their own.
        /// </summary>
        public IList<Talker> Talkers { get; set; }
        public string Codec { get; set; }
        public int PacketSize { get; set; }
        public int MaxTalkers { get; set; }
        /// <summary>
        /// User Id
        /// </summary>
        public int UserId { get; set; }
        public int VcInstId { get; set; }
        public int VcId { get; set; }
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public int Sfu { get; set; }
        public string VcType { get; set; }
        /// <summary>
        /// The date this button has data update
        /// </summary>
        public string LastUpdated { get; set; }

        /// <summary>
        /// When the JSON leaves this key out, Json.NET fills in true; a ButtonArr made with new
        /// still starts false, because DefaultValue does not set the property itself.
        /// </summary>
        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool AutoAnswer { get; set; }

        public bool PeerToPeer { get; set; }

        /// <summary>
        /// Should the call be received immediately
        /// This gets the call to auto answer
        /// or ring twice like a call is expected or
        /// in some cases don't ring at all
        /// </summary>
        public bool AutoSignal { get; set; }
        public bool Privacy { get; set; }
        public string RingTone { get; set; }
        public string RingCadence { get; set; }
        public bool ListenOnly { get; set; }

        public bool GlobalMuteExcluded { get; set; }
        /// <summary>
        /// The type of call to received. If it's blank then signal
        /// the call normally. If it's an 'N' call should be
        /// received as a missed call with no audio at all
        /// </summary>
        public string ReceiveCallState { get; set; }
        public RecordingOption RecordingOption { get; set; }
    }
}
