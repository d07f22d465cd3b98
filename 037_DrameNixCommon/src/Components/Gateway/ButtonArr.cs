/*
 * Describes one button entry of the board, holding audio, ring and talker settings alongside
 * server identifiers. It derives from Prism's BindableBase, so each property written through
 * SetProperty raises PropertyChanged when its value changes and a bound view can follow it. The
 * auto-properties further down change without notification. Newtonsoft attributes shape how a few
 * members map to JSON.
 */
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;
using Newtonsoft.Json;
using Prism.Mvvm;
using System.Collections.Generic;
using System.ComponentModel;

namespace DrameNix.Common.Components.Gateway
{
    public class ButtonArr : BindableBase
    {
        /// <summary>
        /// Default speaker position that the constructor gives every new instance.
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

        public ButtonArr()
        {
            // Talkers starts as an empty list rather than null. SpeakerPosition is set through its
            // setter, so it holds CENTRE until a deserialized value replaces it.
            Talkers = new List<Talker>();
            SpeakerPosition = CENTRE;
        }

        public int Id { get; set; }
        public int ButtonNumber { get; set; }
        public AudioDevicePreferred AudioDevicePreferred { get; set; }

        public Hoot Hoot
        {
            get => _hoot;
            // SetProperty stores the value and raises PropertyChanged only when the value differs
            // from the current one, so assigning the same Hoot again notifies nothing.
            set => SetProperty(ref _hoot, value);
        }

        public int SpeakerPosition
        {
            get => _speakerPosition;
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
            set
            {
                // A null assignment is ignored and keeps the previous reference number, so a null
                // from JSON or from code cannot blank it; only a non-null string changes it.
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
            set
            {
                // Null is ignored the same way as for C9RefNum, so an existing IP survives a null
                // from JSON.
                if (value != null)
                {
                    SetProperty(ref _ip, value);
                }
            }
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
        /// Read from and written to JSON as allowPopUp instead of the property name.
        /// </summary>
        [JsonProperty("allowPopUp")]
        public bool AllowPopupNotification
        {
            get => _popup;
            set
            {
                SetProperty(ref _popup, value);
            }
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
        /// From here on the members are auto-properties without change notification, so a view
        /// bound to them does not refresh when they change.
        /// </summary>
        public IList<Talker> Talkers { get; set; }
        public string Codec { get; set; }
        public int PacketSize { get; set; }
        public int MaxTalkers { get; set; }
        public int UserId { get; set; }
        public int VcInstId { get; set; }
        public int VcId { get; set; }
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public int Sfu { get; set; }
        public string VcType { get; set; }
        public string LastUpdated { get; set; }

        /// <summary>
        /// Populate makes Newtonsoft set AutoAnswer to true when the JSON omits it. An instance
        /// built with new, or JSON with an explicit false, still gives false.
        /// </summary>
        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool AutoAnswer { get; set; }
        public bool PeerToPeer { get; set; }
        public bool AutoSignal { get; set; }
        public bool Privacy { get; set; }
        public string RingTone { get; set; }
        public string RingCadence { get; set; }
        public bool ListenOnly { get; set; }
        public bool GlobalMuteExcluded { get; set; }
        public string ReceiveCallState { get; set; }
        public RecordingOption RecordingOption { get; set; }
    }
}
