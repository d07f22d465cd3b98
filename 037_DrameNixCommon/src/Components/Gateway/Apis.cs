/*
 * Pairs an API name with its URL, one entry per API.
 */
namespace DrameNix.Common.Components.Gateway
{
    public class Apis
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
