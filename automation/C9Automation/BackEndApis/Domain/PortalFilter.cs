/*
 * Describes one filter condition for a portal API: a column, an operator, and either a single
 * value or a list of values.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain
{
    public class PortalFilter
    {
        [JsonProperty("column")]
        public String Column { get; set; }

        [JsonProperty("operator")]
        public FilterOperationType? Operator { get; set; }

        [JsonProperty("values")]
        public List<Object> Values { get; set; }

        [JsonProperty("value")]
        public Object Value { get; set; }
    }
}
