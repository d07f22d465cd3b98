using System.Reflection;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Services.SipServices;
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Pbx;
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

            protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
            {
                "get_Pbx" => Pbx,
                "get_Value" => new UserInfo(),
                _ => null
            };
        }

        private static ISipConfigSettings Setup(PbxPreferences pbx)
        {
            var preferences = DispatchProxy.Create<IUserPreferenceCacheService, Answers>();
            ((Answers)(object)preferences).Pbx = pbx;
            var settings = new SipConfigSettings(DispatchProxy.Create<ILogService, Answers>(), preferences, DispatchProxy.Create<IUserInfoCacheService, Answers>());
            settings.Setup(null);
            return settings;
        }

        [Fact]
        public void AProviderThatIsNotOnsipOrOtherIsTheCiscoSetup()
        {
            var settings = Setup(new PbxPreferences { Provider = "Cisco UCM", CiscoPhoneMacAddress = "001122334455", ConferenceType = 1, OutboundProxyDomain = "proxy.example", OutboundProxyPort = "5061" });

            Assert.Equal(PbxProviders.Cisco, settings.PbxProvider);
            Assert.Equal(SignallingTransportType.SIP_TRANSPORT_TCP, settings.SignalingTransport);
            Assert.Equal("<urn:uuid:00000000-0000-0000-0000-001122334455>", settings.InstId);
            Assert.True(settings.IsConferenceSupported);
            Assert.Equal("proxy.example:5061", settings.ProxyDomain);
            Assert.Equal(100, settings.PlaybackVolume);
        }

        [Fact]
        public void EachProviderHasItsDefaultTransportAndAnUnknownProtocolFallsBackToUdp()
        {
            Assert.Equal(SignallingTransportType.SIP_TRANSPORT_TLS, Setup(new PbxPreferences { Provider = "OnSip" }).SignalingTransport);
            Assert.Equal(SignallingTransportType.SIP_TRANSPORT_TCP, Setup(new PbxPreferences { Provider = "onsip", Protocol = "TCP" }).SignalingTransport);

            var other = Setup(new PbxPreferences { Provider = "other", Protocol = "sctp" });
            Assert.Equal(PbxProviders.Other, other.PbxProvider);
            Assert.Equal(SignallingTransportType.SIP_TRANSPORT_UDP, other.SignalingTransport);
            Assert.Null(other.InstId);
        }
    }
}
