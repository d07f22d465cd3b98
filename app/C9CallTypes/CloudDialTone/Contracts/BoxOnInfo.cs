/*
 * Holds where a box-on is placed: a page, a button label, an audio device and a speed-dial item,
 * all freely settable.
 */
namespace C9CallTypes.CloudDialTone.Contracts
{
    using MineTra.Contracts;

    using DrameNix.Common.DialPadState;
    using DrameNix.Contracts.Pagination;

    public class BoxOnInfo
    {
        public IPage TargetPage { get; set; }

        public string ButtonLabel { get; set; }

        public AudioDeviceTarget TargetDevice { get; set; }

        public IDialPadItem SpeedDial { get; set; }
    }
}
