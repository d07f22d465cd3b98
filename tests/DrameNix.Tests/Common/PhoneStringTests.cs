using System.Collections.Generic;
using DrameNix.Common.Models;
using Xunit;

namespace DrameNix.Tests.Common
{
    // A dialled contact number: the number part is cleaned for the call, the tones after the first
    // pause are kept for after the connect and sent in groups.
    public class PhoneStringTests
    {
        [Fact]
        public void ContactNumberIsCleanedAndKeepsItsTones()
        {
            var dialled = "+1 (212) 555-0100,,12#";

            Assert.Equal("+12125550100,,12#", dialled.GetContactPhoneNumber());
            Assert.Equal("+12125550100", dialled.PreConnectNumber());
            Assert.Equal(new List<string> { "", "", "12", "#" }, dialled.PostConnectNumber().GetCdtToneGroups());
        }

        [Theory]
        [InlineData("020 7946-0000", "02079460000")]
        [InlineData("+", null)]
        [InlineData("12a4", null)]
        [InlineData(" - ", null)]
        [InlineData("*55#", "*55#")]
        public void NumberPart(string entered, string dialable)
        {
            Assert.Equal(dialable, entered.GetPhoneNumber());
        }

        [Fact]
        public void ANumberWithoutAPauseHasNoTones()
        {
            Assert.Null("5550100".PostConnectNumber());
            Assert.Equal(new List<string> { "12", "", "34", "#", "5" }, "12,34#5".GetCdtToneGroups());
        }
    }
}
