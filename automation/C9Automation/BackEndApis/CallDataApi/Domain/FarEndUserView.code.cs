/*
 * Describes far-end participant entries. The base holds the name, V1 adds nothing, and V11 adds
 * ConnectedNumbers as a single string.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.CallDataApi.Domain
{
    public class FarEndUserView
    {
        [JsonProperty]
        public string FarEndName { get; set; }
    }

    public class FarEndUserViewV1 : FarEndUserView
    {
    }

    public class FarEndUserViewV11 : FarEndUserView
    {
        [JsonProperty]        
        public string ConnectedNumbers { get; set; }
    }
}
