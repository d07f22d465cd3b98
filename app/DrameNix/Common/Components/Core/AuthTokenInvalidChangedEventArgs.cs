// Stands in for AuthTokenInvalidChangedEventArgs, which no part holds: what the soft login service
// passes with AuthTokenInvalidChanged.
namespace DrameNix.Common.Components.Core
{
    public class AuthTokenInvalidChangedEventArgs
    {
        public bool AuthTokenInvalid { get; set; }
    }
}
