/*
 * Holds one neighbor entry that can be written by Newtonsoft.Json, with its own JSON key names,
 * and by DataContract serialization. Only IsEnabled raises change notifications, so UI bindings
 * refresh only when that flag changes.
 */
namespace DrameNix.Common.Neighbor
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;

    using Prism.Mvvm;

    [DataContract]
    public class DynamicNeighbor : BindableBase
    {
        private bool _isEnabled;

        [JsonProperty(PropertyName = "nbrUserId")]
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string FullName { get; set; }

        [JsonProperty(PropertyName = "nbrUsername")]
        [DataMember]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "enabled")]
        [DataMember]
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }

            set
            {
                // Prism's SetProperty stores the value and raises PropertyChanged only when the
                // new value differs from the current one.
                SetProperty(ref _isEnabled, value);
            }
        }

        [DataMember]
        public int Version { get; set; }
    }
}
