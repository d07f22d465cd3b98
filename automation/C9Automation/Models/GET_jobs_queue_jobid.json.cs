/*
 * Binds a job status reply: the status text and any errors keyed by string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace C9Automation.Models
{
    public class CdtDeleteStatusResponse
	{
		[JsonProperty("status")]
		public string Status { get; set; }

		[JsonProperty("errors")]
		public Dictionary<string, string> Errors { get; set; }
	}
}
