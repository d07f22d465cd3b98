/*
 * Binds a create reply: status message, numeric status and the created extension as a
 * CdtExtensionDto.
 */
using Newtonsoft.Json;

namespace C9Automation.Models
{
    public class CdtExtensionCreateResponse
	{
		[JsonProperty("statusMsg")]
		public string StatusMsg { get; set; }

		[JsonProperty("data")]
		public CdtExtensionDto Data { get; set; }

		[JsonProperty("status")]
		public int Status { get; set; }
	}
}
