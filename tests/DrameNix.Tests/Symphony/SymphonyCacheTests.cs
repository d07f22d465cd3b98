/*
 * Checks that the Symphony cache keys buttons by C9 reference number: an update replaces the entry
 * with the same reference, a removal matches on the reference alone, and Clear empties buttons and
 * token but keeps the pipe name.
 */
using System.Collections.Generic;
using System.Linq;
using C9LocalController.Protocol;
using C9SymphonyIntegration;
using Xunit;

namespace DrameNix.Tests.Symphony
{
    public class SymphonyCacheTests
    {
        [Fact]
        public void ButtonsAreKeptOnePerReferenceAndClearingKeepsOnlyThePipeName()
        {
            var cache = new SymphonyCache { PipeName = "pipe-1", SymphonyToken = "jwt" };
            cache.UpdateButtons(new List<ButtonState> { new ButtonState { C9RefNumber = "C9-1", Volume = 1 }, new ButtonState { C9RefNumber = "C9-2" } });
            cache.UpdateButton(new ButtonState { C9RefNumber = "C9-1", Volume = 5 });
            cache.RemoveButton(new ButtonState { C9RefNumber = "C9-2" });

            // C9-2 was removed and C9-1 was updated from volume 1 to 5, so exactly one entry
            // remains.
            Assert.Equal(5, cache.Buttons.Single().Volume);

            cache.Clear();

            Assert.Empty(cache.Buttons);
            Assert.Null(cache.SymphonyToken);
            Assert.Equal("pipe-1", cache.PipeName);
        }
    }
}
