using System.Reflection;
using C9Logging.Contracts;
using DalbeDex.Common.Components.Services.DialPlanServices;
using DrameNix.Common.Components.UserPreferences;
using Xunit;

namespace DrameNix.Tests.Common
{
    public class DialPlanServiceTests
    {
        // The service only logs through these; every call answers its default.
        public class Silent : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args) => null;
        }

        private static DialPlanService Service(string plan)
        {
            var service = new DialPlanService(DispatchProxy.Create<ILogService, Silent>(), DispatchProxy.Create<IUserPreferenceCacheService, Silent>());
            service.UpdateDialPlan(plan, "office", "");
            return service;
        }

        [Fact]
        public void DialedNumberIsRewrittenByTheFirstMatchingRule()
        {
            Assert.Equal("44207946", Service("(XXXX,0X.:ri44,X.:i9)").TranslateDialedNumber("0207946"));
        }

        [Theory]
        [InlineData("1234", "1234")]           // an extension rule without a transform
        [InlineData("(0)20-79", "442079")]     // punctuation is cleaned before matching
        [InlineData("1234,5678", "1234")]      // post-dial digits are dropped
        [InlineData("55", "955")]
        [InlineData("+55", "+955")]            // a leading plus is put back
        [InlineData("*55", "*55")]             // no rule matches: dialled as entered
        public void Rules(string dialed, string dialable)
        {
            Assert.Equal(dialable, Service("(XXXX,0X.:ri44,X.:i9)").TranslateDialedNumber(dialed));
        }

        [Fact]
        public void ContinueFeedsTheResultToTheLaterRules()
        {
            Assert.Equal("0044555", Service("(9X.:rC,X.:i00)").TranslateDialedNumber("944555"));
        }

        [Fact]
        public void WithoutAPlanNumbersPassUnchanged()
        {
            Assert.Equal("0207946", Service("").TranslateDialedNumber("0207946"));
        }
    }
}
