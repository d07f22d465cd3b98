/*
 * Models a hoot circuit as a test fixture and describes hoots to create. TraderHoot is filled from
 * a virtual circuit instance, looks up its firm through TestFixtureService, and compares by
 * instance id. TraderHootProfile gathers settings through chained SetParameter calls.
 * ToNonMulticastHootDto turns those settings into NonMulticastHootDto, whose JsonProperty
 * attributes fix the camelCase names it is serialized under.
 */
using System;
using System.Collections.Generic;
using C9Automation.BackEndApis.ManagementApi;
using C9Automation.BackEndApis.ManagementApi.Domain.Group;
using C9Automation.BackEndApis.Domain;
using C9Automation.BackEndApis.Domain.Connection;
using C9Automation.BackEndApis.Domain.Hoot;
using C9Automation.Tools;
using DrariRia;
using DrariRia.Dto;
using VirtualCircuitInstance = C9Automation.BackEndApis.Domain.Connection.VirtualCircuitInstance;
using Newtonsoft.Json;

namespace C9Automation.TestFixtures
{
    public class TraderHoot : ITestFixture, IEquatable<TraderHoot>
    {
        public FixtureType FixtureType { get; set; }
        public TraderFirm Firm { get; }
        public int VcId { get; set; }
        public int VcInstId { get; set; }
        public string C9RefNum { get; set; }
        public string ButtonLabel { get; set; }
        /// <summary>
        /// Both lists start empty, and the constructor does not fill them.
        /// </summary>
        public List<TraderUser> Talkers { get; } = new List<TraderUser>();
        public List<TraderUser> Listeners { get; } = new List<TraderUser>();


        public TraderHoot(VirtualCircuitInstance virtualCircuit)
        {
            Firm = TestFixtureService.GetFirm(virtualCircuit.FirmId);
            VcId = virtualCircuit.VcId;
            VcInstId = virtualCircuit.VcInstId;
            ButtonLabel = virtualCircuit.ButtonLabel;
            C9RefNum = virtualCircuit.C9RefNum;
        }

        public bool Equals(TraderHoot other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Identity is the circuit instance id, not VcId, so two instances of one circuit count
            // as different hoots.
            return VcInstId == other.VcInstId;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != this.GetType())
                return false;

            return this.Equals((TraderHoot) obj);
        }

        public override int GetHashCode()
        {
            // Returns the instance id itself, so equal hoots hash alike.
            return VcInstId;
        }
    }

    /// <summary>
    /// Request body for a non-multicast hoot. Every property is nullable or a reference type, so
    /// any one left unset holds null.
    /// </summary>
    public class NonMulticastHootDto
    {
        [JsonProperty("firmId")]
        public int? FirmId { get; set; }

        [JsonProperty("buttonLabel")]
        public string ButtonLabel { get; set; }

        [JsonProperty("globalMuteExcluded")]
        public bool? GlobalMuteExcluded { get; set; }

        [JsonProperty("dialInEnabled")]
        public bool? DialInEnabled { get; set; }

        [JsonProperty("regionId")]
        public int? RegionId { get; set; }

        [JsonProperty("activeTimeFrameEnabled")]
        public bool? ActiveTimeFrameEnabled { get; set; }

        [JsonProperty("days")]
        public List<int> Days { get; set; }

        [JsonProperty("startTime")]
        public string StartTime { get; set; }

        [JsonProperty("endTime")]
        public string EndTime { get; set; }

        [JsonProperty("recordingOptionId")]
        public int? RecordingOptionId { get; set; }

        [JsonProperty("sfuModeType")]
        public SfuMode? SfuModeType { get; set; } 

        [JsonProperty("passcode")]
        public int? Passcode { get; set; }

        /// <summary>
        /// Keyed by region, with a user count as the value; ToNonMulticastHootDto fills it with a
        /// single entry.
        /// </summary>
        [JsonProperty("maxSfuUsersPerRegion")]
        public Dictionary<string, int> MaxSfuUsersPerRegion { get; set; } 
    }

    public class TraderHootProfile : TestFixtureProfileOnPageWithButton<TraderHoot, TraderHootProfile>
    {
        public TraderFirm Firm { get; set; }
        /// <summary>
        /// These lists hold TraderUsers references rather than resolved users. Being get-only, they
        /// are changed in place by the builder methods and by Duplicate.
        /// </summary>
        public List<TraderUsers> Talkers { get; } = new List<TraderUsers>();
        public List<TraderUsers> Listeners { get; } = new List<TraderUsers>();
        public bool? RecordConnection { get; private set; }
        public SfuMode? SfuType { get; private set; }
        public string Region { get; private set; }
        public int? MaxUsers { get; private set; }

        public bool? ExcludedFromGlobalMute { get; private set; }
        public bool? DialInEnabled { get; private set; }

        public override TestFixtureProfile<TraderHoot, TraderHootProfile> Duplicate()
        {
            var duplicate = (TraderHootProfile)base.Duplicate();
            duplicate.Firm = this.Firm;
            duplicate.RecordConnection = this.RecordConnection;
            duplicate.SfuType = this.SfuType;
            duplicate.Region = this.Region?.Duplicate();
            duplicate.MaxUsers = this.MaxUsers;
            duplicate.ExcludedFromGlobalMute = this.ExcludedFromGlobalMute;
            duplicate.DialInEnabled = this.DialInEnabled;
            // The duplicate's lists cannot be replaced, so the entries are appended onto them.
            duplicate.Talkers.AddRange(this.Talkers);
            duplicate.Listeners.AddRange(this.Listeners);
            return duplicate;
        }

        public TraderHootProfile InFirm(TraderFirm firm)
        {
            return SetParameter(profile => { profile.Firm = firm; });
        }

        public TraderHootProfile WithTalkers(params TraderUsers[] users)
        {
            return SetParameter(profile =>
            {
                // Clearing first makes WithTalkers replace the talkers, while AlsoWithTalkers
                // appends; neither removes repeated entries.
                profile.Talkers.Clear();
                profile.Talkers.AddRange(users);
            });
        }

        public TraderHootProfile AlsoWithTalkers(params TraderUsers[] users)
        {
            return SetParameter(profile => { profile.Talkers.AddRange(users); });
        }

        public TraderHootProfile WithListeners(params TraderUsers[] users)
        {
            return SetParameter(profile =>
            {
                profile.Listeners.Clear();
                profile.Listeners.AddRange(users);
            });
        }

        public TraderHootProfile AlsoWithListeners(params TraderUsers[] users)
        {
            return SetParameter(profile => { profile.Listeners.AddRange(users); });
        }

        public NonMulticastHootDto ToNonMulticastHootDto()
        {

            // Firm must be set, or reading Firm.Id throws NullReferenceException. Unset mute and
            // dial-in flags become false. The SFU mode and the per-region limit are fixed values
            // here rather than SfuType, MaxUsers or Region. With the active time frame off, days
            // and times are left unset. Talkers and listeners are not part of this body.
            return new NonMulticastHootDto
            {
                FirmId = (int)this.Firm.Id,
                ButtonLabel = this.ButtonLabel,
                GlobalMuteExcluded = ExcludedFromGlobalMute ?? false,
                DialInEnabled = DialInEnabled ?? false,
                SfuModeType = SfuMode.GlobalGeoIp,
                MaxSfuUsersPerRegion = new Dictionary<string, int> { { "us-east-1", 100 } },
                    ActiveTimeFrameEnabled = false
            };
        }

    }
}
