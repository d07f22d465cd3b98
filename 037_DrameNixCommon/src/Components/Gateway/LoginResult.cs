/*
 * Wraps a login reply: a status code, a status message and the returned user infos.
 */
using System.Collections.Generic;

namespace DrameNix.Common.Components.Gateway
{
    public class LoginResult
    {
        public int Status { get; set; }
        public string StatusMsg { get; set; }
        public IEnumerable<UserInfo> data { get; set; }

    }
}
