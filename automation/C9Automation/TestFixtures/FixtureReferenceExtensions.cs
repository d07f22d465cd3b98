/*
 * Turns fixture reference values into the fixture objects they name, and converts between the
 * speaker and device enums. Each Fixture overload takes a member of one reference type (firms,
 * users, extensions, contacts and so on) and hands it to the matching TestFixtureService getter,
 * so a test can write TraderUsers.X.Fixture() instead of calling the service directly. The result
 * is whatever that service returns for the reference. The two conversion methods are exact
 * inverses over their three shared members: LeftHandset, RightHandset and Microphone map to the
 * same name in the other enum.
 */
using System;

using DrameNix.Common.Automation;

namespace C9Automation.TestFixtures
{

    public static class FixtureReferenceExtensions
    {
        /// <summary>
        /// C# picks the overload from the reference's static type, so each reference enum reaches
        /// exactly one service getter.
        /// </summary>
        public static TraderFirm Fixture(this TraderFirms fixtureRef)
        {
            return TestFixtureService.GetFirm(fixtureRef);
        }

        public static TraderGroup Fixture(this TraderGroups fixtureRef)
        {
            return TestFixtureService.GetGroup(fixtureRef);
        }

        public static TraderUser Fixture(this TraderUsers fixtureRef)
        {
            return TestFixtureService.GetUser(fixtureRef);
        }

        public static TraderRingDown Fixture(this TraderRingDowns fixtureRef)
        {
            return TestFixtureService.GetRingDown(fixtureRef);
        }

        public static TraderShoutDown Fixture(this TraderShoutDowns fixtureRef)
        {
            return TestFixtureService.GetShoutDown(fixtureRef);
        }

        public static TraderGroupBroadcast Fixture(this TraderGroupBroadcasts fixtureRef)
        {
            return TestFixtureService.GetGroupBroadcast(fixtureRef);
        }

        public static TraderIntercom Fixture(this TraderIntercoms fixtureRef)
        {
            return TestFixtureService.GetIntercom(fixtureRef);
        }

        public static TraderHoot Fixture(this TraderHoots fixtureRef)
        {
            return TestFixtureService.GetHoot(fixtureRef);
        }

        public static TraderCdtExtension Fixture(this TraderCdtExtensions fixtureRef)
        {
            return TestFixtureService.GetCdtExtension(fixtureRef);
        }

        public static TraderCdtUserExtension Fixture(this TraderCdtUserExtensions fixtureRef)
        {
            return TestFixtureService.GetCdtUserExtension(fixtureRef);
        }

        public static TraderTvAudio Fixture(this TraderTvAudios fixtureRef)
        {
            return TestFixtureService.GetTvAudio(fixtureRef);
        }

        public static TraderContact Fixture(this TraderContacts fixtureRef)
        {
            return TestFixtureService.GetContact(fixtureRef);
        }
    }

    public static class SpeakerTypeExtensions
    {
        /// <summary>
        /// Any value other than the three handled ones throws rather than falling back to a
        /// default. The exception carries the parameter name and the value that was passed.
        /// </summary>
        public static DeviceType ToDeviceType(this SpeakerType speaker)
        {
            switch (speaker)
            {
                case SpeakerType.LeftHandset:
                    return DeviceType.LeftHandset;

                case SpeakerType.RightHandset:
                    return DeviceType.RightHandset;

                case SpeakerType.Microphone:
                    return DeviceType.Microphone;

                default:
                    throw new ArgumentOutOfRangeException("speaker", speaker, null);
            }
        }

        /// <summary>
        /// Same rule in reverse: a DeviceType with no SpeakerType counterpart throws
        /// ArgumentOutOfRangeException. Round-tripping LeftHandset through both methods returns
        /// LeftHandset.
        /// </summary>
        public static SpeakerType ToSpeakerType(this DeviceType device)
        {
            switch (device)
            {
                case DeviceType.LeftHandset:
                    return SpeakerType.LeftHandset;

                case DeviceType.RightHandset:
                    return SpeakerType.RightHandset;

                case DeviceType.Microphone:
                    return SpeakerType.Microphone;

                default:
                    throw new ArgumentOutOfRangeException("device", device, null);
            }
        }
    }
}
