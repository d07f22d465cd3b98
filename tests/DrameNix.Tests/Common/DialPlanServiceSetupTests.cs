/*
 * Checks that DialPlanService, set up before the PBX settings load, has no dial plan and passes
 * numbers through unchanged.
 */
using System.Reflection;
using C9Logging.Contracts;
using DalbeDex.Common.Components.Services.DialPlanServices;
using DrameNix.Common.Components.UserPreferences;
using Xunit;

namespace DrameNix.Tests.Common
{
    public class DialPlanServiceSetupTests
    {
        [Fact]
        public void SetupBeforeThePbxSettingsAreLoadedLeavesNumbersAsDialled()
        {
            // The preference cache answers null for every section, as before the user's settings load.
            var service = new DialPlanService(DispatchProxy.Create<ILogService, DialPlanServiceTests.Silent>(), DispatchProxy.Create<IUserPreferenceCacheService, DialPlanServiceTests.Silent>());

            service.Setup();

            // With no settings the plan name is the empty string rather than null, and translation
            // returns the number as dialled.
            Assert.Equal(string.Empty, service.DialPlanName());
            Assert.Equal("0207946", service.TranslateDialedNumber("0207946"));
        }
    }
}
