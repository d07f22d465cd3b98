/*
 * Label and value pair that can be copied through IDuplicatable.
 */
using C9Automation.Tools;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.User
{
    public class CustomField : IDuplicatable<CustomField>
    {
        [JsonProperty]
        public string CustomLabel { get; set; }

        [JsonProperty]
        public string CustomValue { get; set; }

        /// <summary>
        /// Builds a new instance field by field. The null-conditional calls leave a null label or
        /// value as null instead of calling Duplicate on it.
        /// </summary>
        public CustomField Duplicate()
        {
            return new CustomField
            {
                CustomLabel = CustomLabel?.Duplicate(),
                CustomValue = CustomValue?.Duplicate()
            };
        }
    }
}
