/*
 * Plain holders for a reconcile reply; CrnResponse keeps its data as a string-to-string map.
 */
using System.Collections.Generic;

namespace QuabeVia.Components.ApiAnalytics;

public class Data
{
    public string md5sum { get; set; }
}

public class CrnResponse
{
    public Dictionary<string, string> data { get; set; }
}
