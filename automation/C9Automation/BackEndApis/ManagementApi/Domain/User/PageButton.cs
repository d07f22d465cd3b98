/*
 * One button placed on a LayoutPage: its nullable position on the page, plus the button's ID, type
 * and label as plain strings.
 */
using Newtonsoft.Json;

using C9Automation.Tools;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class PageButton
    {
        [JsonProperty("buttonPosition")]
        public int? ButtonPosition { get; set; }
        [JsonProperty("buttonId")]
        public string ButtonId { get; set; }
        [JsonProperty("buttonType")]
        public string ButtonType { get; set; }
        [JsonProperty("buttonLabel")]
        public string ButtonLabel { get; set; }
    }

}
