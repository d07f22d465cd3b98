/*
 * Holds the details of one firm button in settable properties. Every property except the
 * IsActiveDisplay flag is a string, including the date-like ProvisionDate and LastUpdated, so
 * nothing here parses or checks them.
 */
namespace QuabeVia.Components.Community.Model
{
	public class FirmButtonDetail
    {
        public bool IsActiveDisplay { get; set; }

        public string VcInstId { get; set; }

        public string ButtonLabel { get; set; }

        public string ProvisionDate { get; set; }

        public string VcId { get; set; }

        public string C9RefNum { get; set; }

        public string FirmId { get; set; }

        public string GroupId { get; set; }

        public string CounterPartyName { get; set; }

        public string LastUpdated { get; set; }

        public string ButtonDetails { get; set; }

        public string ButtonType { get; set; }
    }
}
