// Stands in for C9Automation.ConfigurationManagement.IUserSet, which the parts name but do not hold: written from its implementers and callers.
using System.Collections.Generic;
namespace C9Automation.ConfigurationManagement
{
    public interface IUserSet
    {
        List<UserCollection> UserCollection { get; set; }
    }
}
