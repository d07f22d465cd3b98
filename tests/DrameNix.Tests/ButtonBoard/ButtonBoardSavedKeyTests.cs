/*
 * Checks ToButtonLabel, which picks the field that identifies a saved button by its category.
 * Shoutdown and intercom keys use the connection id, goto keys use the label, group and function
 * keys use the group ref, and C2C keys use the extension id. A Cdt key with a contact id uses that
 * contact id, and a category the method does not handle throws NotImplementedException.
 */
using System;
using C9ButtonBoard.Services;
using DrariRia.Dto;
using Xunit;

namespace DrameNix.Tests.ButtonBoard
{
    public class ButtonBoardSavedKeyTests
    {
        /// <summary>
        /// Every field gets a different value, so each case shows which field was read.
        /// </summary>
        private static ButtonConfiguration Saved(CategoryType category) => new ButtonConfiguration
        {
            ButtonType = new DrariRia.Dto.ButtonType { CategoryType = category },
            ConnectionId = "C9REF-12",
            ButtonLabel = "GOTO PAGE-3",
            GroupRef = "G2",
            Extension = new Extension { Id = "4410" }
        };

        [Theory]
        // Each saved key is known to the board by the field its kind keeps.
        [InlineData(CategoryType.Shoutdown, "C9REF-12")]
        [InlineData(CategoryType.Intercom, "C9REF-12")]
        [InlineData(CategoryType.Goto, "GOTO PAGE-3")]
        [InlineData(CategoryType.Group, "G2")]
        [InlineData(CategoryType.Function, "G2")]
        [InlineData(CategoryType.C2C, "4410")]
        public void ASavedKeyIsKnownByTheFieldItsKindKeeps(CategoryType category, string id)
        {
            Assert.Equal(id, Saved(category).ToButtonLabel());
        }

        [Fact]
        public void AContactWinsOverAnExtensionAndAnUnknownKindIsRefused()
        {
            // This Cdt key has both a contact id and an extension; the contact id of 77 is the one
            // returned.
            var contact = Saved(CategoryType.Cdt);
            contact.ContactId = 77;
            Assert.Equal("77", contact.ToButtonLabel());

            Assert.Throws<NotImplementedException>(() => Saved((CategoryType)42).ToButtonLabel());
        }
    }
}
