/*
 * Response body pairing a version string with the list of UserMgtButtonAttr button entries.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using C9Automation.BackEndApis.Domain.User;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class ButtonResponse
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("buttons")]
        public List<UserMgtButtonAttr> Buttons { get; set; }
    }

}
