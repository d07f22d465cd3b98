/*
 * Adds a Version number and an enumerable Data payload of T to StatusResponse.
 */
using System.Collections.Generic;

namespace DrameNix.Common.Models
{
    public class StatusResponse<T> : StatusResponse
    {
        public int Version { get; set; }
        public IEnumerable<T> Data { get; set; }
    }
}
