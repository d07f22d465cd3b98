/*
 * Plain data holder that bundles a target page, a button label, an audio device target and a
 * speed-dial item, with no logic of its own.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Events;
using DrameNix.Contracts.Pagination;

namespace DrameNix.Common.Components.Pagination
{
    public class BoxOnInfo
    {
        public IPage TargetPage { get; set; }

        public string ButtonLabel { get; set; }

        public AudioDeviceTarget TargetDevice { get; set; }

        public IDialPadItem SpeedDial { get; set; }
    }
}
