/*
 * Treats two intercom users as equal when their UserName values match and hashes on UserName
 * alone. Sets or Distinct calls using it therefore keep one user per name, whatever the other
 * fields hold.
 */
namespace C9CallTypes.Intercom.Contracts.Services
{
    using System.Collections.Generic;
    using C9CallTypes.Intercom.Contracts.Services.UserService;

    public class DynamicIntercomRecentEqualityComparer : IEqualityComparer<IDynamicIntercomUser>
    {
        public bool Equals(IDynamicIntercomUser x, IDynamicIntercomUser y)
        {
            if (!object.Equals(x.UserName, y.UserName))
                return false;

            return true;
        }

        public int GetHashCode(IDynamicIntercomUser obj)
        {
            return obj.UserName.GetHashCode();
        }
    }
}
