/*
 * Describes a user's button as a test fixture, plus a fluent profile that collects the settings
 * wanted for such a button. The fixture keeps only the owning user and the button's VcInstId,
 * taken from a userButtonArr. The profile is created with a VcId and VcInstId that cannot change
 * afterwards. Its label and speaker position are set through chained With… calls that go through
 * SetParameter.
 */
using C9Automation.Tools;
using DrariRia.Dto;

using DrameNix.Common.Automation;

namespace C9Automation.TestFixtures
{
    public class TraderButton : ITestFixture
    {
        /// <summary>
        /// The button's VcInstId is read with .Value, so the source button must carry one.
        /// FixtureType is not set here and keeps its default.
        /// </summary>
        public TraderButton(TraderUser user, userButtonArr button)
        {
            VcInstId = button.VcInstId.Value;
            User = user;
        }

        public FixtureType FixtureType { get; set; }

        public int VcInstId { get; set; }

        public TraderUser User { get; set; }
    }

    public class TraderButtonProfile : TestFixtureProfile<TraderButton, TraderButtonProfile>
    {
        /// <summary>
        /// New profiles start with the speaker on Microphone. Every other setting keeps its type
        /// default until a With… call changes it.
        /// </summary>
        public TraderButtonProfile(int vcId, int vcInstId)
        {
            SpeakerPosition = SpeakerType.Microphone;
            VcId = vcId;
            VcInstId = vcInstId;
        }

        internal SpeakerType SpeakerPosition { get; set; }

        internal string ButtonLabel { get; set; }

        internal int VcId { get; }

        internal int VcInstId { get; }

        internal bool AllowFloat { get; set; }

        internal bool AutoAnswer { get; set; }

        internal bool AllowPopup { get; set; }

        internal bool Priority { get; set; }

        internal int RingToneVolume { get; set; }

        internal bool AutoSignal { get; set; }

        internal bool IsLatching { get; set; }

        internal string RingTone { get; set; }

        internal string RingCadence { get; set; }

        internal ReceiveCallMode ReceiveCallMode { get; set; }

        /// <summary>
        /// Only VcId, VcInstId, SpeakerPosition and ButtonLabel carry over to the copy. The flags,
        /// ring settings, volume and ReceiveCallMode start again from their defaults. A null label
        /// stays null because of the ?. call.
        /// </summary>
        public override TestFixtureProfile<TraderButton, TraderButtonProfile> Duplicate()
        {
            return new TraderButtonProfile(VcId, VcInstId)
            {
                SpeakerPosition = SpeakerPosition,
                ButtonLabel = ButtonLabel?.Duplicate(),
            };
        }

        public TraderButtonProfile WithButtonLabel(string buttonLabel)
        {
            return SetParameter(profile => profile.ButtonLabel = buttonLabel);
        }

        public TraderButtonProfile WithSpeakerPosition(SpeakerType speakerPosition)
        {
            return SetParameter(profile => profile.SpeakerPosition = speakerPosition);
        }
    }
}
