/*
 * Null-object dial pad item: the only instance is the shared Instance, with an empty C9RefNum,
 * CallType.Undefined and the largest int as SortPriority, and toggling latching is not supported.
 */
using MineTra.Contracts;
using System;
using System.Threading.Tasks;

namespace DrameNix.Common.DialPadState
{
    public class BlankDialPadItem : DialPadItem
    {
        public static IDialPadItem Instance { get; } = new BlankDialPadItem();

        private BlankDialPadItem() {}

        protected override Task ToggleIsLatching()
        {
            throw new NotSupportedException();
        }

        public override string C9RefNum => string.Empty;
        public override CallType CallType => CallType.Undefined;
        public override int SortPriority => int.MaxValue;
    }
}
