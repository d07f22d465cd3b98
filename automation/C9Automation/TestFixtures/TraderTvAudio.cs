/*
 * TV audio fixture that copies the ids, reference number and button label from a virtual circuit
 * instance; FixtureType is not set by the constructor.
 */
using System.Collections.Generic;
using DrariRia.Dto;

namespace C9Automation.TestFixtures
{
    public class TraderTvAudio : ITestFixture
    {
        public FixtureType FixtureType { get; set; }

        public int VcId { get; set; }

        public int VcInstId { get; set; }

        public string C9RefNum { get; set; }

        public string ButtonLabel { get; set; }

        /// <summary>
        /// The list reference cannot be replaced, but users are added to and removed from it
        /// directly; it starts empty.
        /// </summary>
        public List<TraderUser> Users { get; } = new List<TraderUser>();

        public TraderTvAudio(VirtualCircuitInstance vCInstance)
        {
            VcId = vCInstance.VcId;
            VcInstId = vCInstance.VcInstId;
            C9RefNum = vCInstance.C9RefNum;
            ButtonLabel = vCInstance.ButtonLabel;
        }
    }
}
