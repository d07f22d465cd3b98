/*
 * Declares a handler that takes two strings for gateway notifications.
 */
namespace MineTra.Contracts
{
    public delegate void GatewayEvent(string arg1, string arg2);
}
