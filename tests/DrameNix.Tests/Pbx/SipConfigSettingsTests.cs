/*
 * Checks how SipConfigSettings turns the PBX preferences into SIP settings. Each test builds the
 * settings through Setup, which gives them proxies that answer the preference and user info caches
 * and do nothing on logging calls. The tests then read provider, transport, instance id, proxy
 * domain and volume off the result. The first test also builds the standard processor around the
 * same settings, the same preference proxy and a real phone engine, so the registration domain it
 * writes to the engine config can be checked per provider.
 */
using System.Linq;
using System.Reflection;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Services.SipServices;
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Pbx;
using CAbtoPhoneClass = DrameNix.Common.Pbx.CAbtoPhoneClass;
using ICAbtoPhoneClass = DrameNix.Common.Pbx.ICAbtoPhoneClass;
using C9CallTypes.Pbx.Services.SipServices.Standard;
using DrameNix.Tests.Components;
using Xunit;
using PbxPreferences = DrameNix.Common.Components.UserPreferences.Pbx;

namespace DrameNix.Tests.Pbx
{
    public class SipConfigSettingsTests
    {
        /// <summary>Answers the preference and user info caches with the given values; logging does nothing.</summary>
        public class Answers : DispatchProxy
        {
            public PbxPreferences Pbx;

            /// <summary>
            /// Every call other than the two getters returns null, so logging calls do nothing and
            /// any other reference-typed member reads as null; get_Value gives a fresh empty
            /// UserInfo on each call.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
            {
                "get_Pbx" => Pbx,
                "get_Value" => new UserInfo(),
                _ => null
            };
        }

        private static ISipConfigSettings Setup(PbxPreferences pbx) => Setup(pbx, out _);

        /// <summary>
        /// Hands the preference proxy back so a caller building more services can give them the
        /// very instance the settings read from.
        /// </summary>
        private static ISipConfigSettings Setup(PbxPreferences pbx, out IUserPreferenceCacheService preferences)
        {
            // The object DispatchProxy.Create returns derives from Answers, which is why the
            // double cast on the next line works and sets the Pbx that its getter answers.
            preferences = DispatchProxy.Create<IUserPreferenceCacheService, Answers>();
            ((Answers)(object)preferences).Pbx = pbx;
            var settings = new SipConfigSettings(DispatchProxy.Create<ILogService, Answers>(), preferences, DispatchProxy.Create<IUserInfoCacheService, Answers>());
            settings.Setup(null);
            return settings;
        }

        // The standard processor registers an Onsip line with the bare domain and an Other line with
        // the PBX port: the domain that its registration success is checked against.
        [Theory]
        [InlineData("onsip", "pbx.example")]
        [InlineData("other", "pbx.example:5060")]
        public void TheStandardProcessorRegistersWithTheDomainOfTheProviderSet(string provider, string regDomain)
        {
            var settings = Setup(new PbxPreferences { Provider = provider, Port = "5060" }, out var preferences);
            var engine = new CAbtoPhoneClass();
            var of = typeof(Fake).GetMethod(nameof(Fake.Of));
            var ctor = typeof(AbToPhoneStandardProcessor).GetConstructors().Single();
            // Fills the processor's single public constructor by parameter type: the engine,
            // settings and preference proxy go to their own parameters, and every other parameter
            // gets Fake.Of for that type called with a null argument, so the test need not list
            // the processor's other dependencies.
            var processor = (AbToPhoneStandardProcessor)ctor.Invoke(ctor.GetParameters().Select(p =>
                p.ParameterType == typeof(ICAbtoPhoneClass) ? engine
                : p.ParameterType == typeof(ISipConfigSettings) ? settings
                : p.ParameterType == typeof(IUserPreferenceCacheService) ? preferences
                : of.MakeGenericMethod(p.ParameterType).Invoke(null, new object[] { null })).ToArray());

            processor.RegisterExtension("100", "user", "pbx.example");

            Assert.Equal(regDomain, engine.Config.RegDomain);
        }

        [Fact]
        public void AProviderThatIsNotOnsipOrOtherIsTheCiscoSetup()
        {
            var settings = Setup(new PbxPreferences { Provider = "Cisco UCM", CiscoPhoneMacAddress = "001122334455", ConferenceType = 1, OutboundProxyDomain = "proxy.example", OutboundProxyPort = "5061" });

            Assert.Equal(PbxProviders.Cisco, settings.PbxProvider);
            Assert.Equal(SignallingTransportType.SIP_TRANSPORT_TCP, settings.SignalingTransport);
            // The twelve MAC digits fill the last group of an otherwise zero UUID, wrapped in
            // angle brackets after the urn:uuid prefix.
            Assert.Equal("<urn:uuid:00000000-0000-0000-0000-001122334455>", settings.InstId);
            Assert.True(settings.IsConferenceSupported);
            Assert.Equal("proxy.example:5061", settings.ProxyDomain);
            Assert.Equal(100, settings.PlaybackVolume);
        }

        [Fact]
        public void EachProviderHasItsDefaultTransportAndAnUnknownProtocolFallsBackToUdp()
        {
            Assert.Equal(SignallingTransportType.SIP_TRANSPORT_TLS, Setup(new PbxPreferences { Provider = "OnSip" }).SignalingTransport);
            // An explicit protocol overrides the provider default: "OnSip" alone gets TLS, while
            // "onsip" with TCP gets TCP.
            Assert.Equal(SignallingTransportType.SIP_TRANSPORT_TCP, Setup(new PbxPreferences { Provider = "onsip", Protocol = "TCP" }).SignalingTransport);

            var other = Setup(new PbxPreferences { Provider = "other", Protocol = "sctp" });
            Assert.Equal(PbxProviders.Other, other.PbxProvider);
            // A protocol the settings don't know, here sctp, leaves the transport at UDP, and the
            // Other provider has no instance id.
            Assert.Equal(SignallingTransportType.SIP_TRANSPORT_UDP, other.SignalingTransport);
            Assert.Null(other.InstId);
        }
    }
}
