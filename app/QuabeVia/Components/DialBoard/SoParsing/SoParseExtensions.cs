/*
 * Lets a query function be applied to a socket object with extension-method syntax; each overload
 * invokes the delegate with the socket object as its first argument, so so.Query(f, button) equals
 * f(so, button).
 */
using DrameNix.Common.DialPadState;
using MineTra.Contracts.Gateway.Models;

namespace QuabeVia.Components.DialBoard.SoParsing
{
  public static class SoParseExtensions
  {
    public static TR Query<TR, TB>(this SocketObject socketObject, System.Func<SocketObject, TB, TR> query, TB button) where TB : class, IDialPadItem => query.Invoke(socketObject, button);
    public static TB Query<TB>(this SocketObject socketObject, System.Func<SocketObject, string, TB> query, string userName) => query.Invoke(socketObject, userName);
    /// <summary>
    /// The button overloads require a class implementing IDialPadItem.
    /// </summary>
    public static TR Query<TR, TB>(this SocketObject socketObject, System.Func<SocketObject, TB, string, TR> query, TB button, string userName) where TB : class, IDialPadItem => query.Invoke(socketObject, button, userName);
    public static TR Query<TR>(this SocketObject socketObject, System.Func<SocketObject, TR> query) => query.Invoke(socketObject);
  }
}
