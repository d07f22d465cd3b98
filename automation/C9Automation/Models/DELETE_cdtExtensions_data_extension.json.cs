/*
 * Binds the delete reply body, which carries only the job id.
 */
using Newtonsoft.Json;

namespace C9Automation.Models
{
    public class CdtDeleteResponse
	{
		[JsonProperty("jobId")]
		public string JobId { get; set; }
	}
}
