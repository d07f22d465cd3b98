/*
 * Response body carrying a version string and the list of deleted users as DeletedUserApiView
 * entries.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class DeletedUserResponse
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("users")]
        public List<DeletedUserApiView> Users { get; set; }
    }

}
