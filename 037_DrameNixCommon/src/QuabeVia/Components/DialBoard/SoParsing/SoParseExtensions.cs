/*
 * Extension methods that run a query function against a SocketObject. Each overload passes the
 * object as the function's first argument, plus a dial-pad item, a user name or both, and returns
 * whatever the function returns.
 */
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.DialPadState;

using System;

namespace QuabeVia.Components.DialBoard.SoParsing
{
    public static class SoParseExtensions
    {
        public static TR Query<TR, TB>(this SocketObject socketObject, Func<SocketObject, TB, TR> query, TB button)
           where TB : class, IDialPadItem
        {
            return query(socketObject, button);
        }


        /// <summary>
        /// Unlike the other overloads, TB here is the return type rather than a dial-pad item, and
        /// it has no constraint.
        /// </summary>
        public static TB Query<TB>(this SocketObject socketObject, Func<SocketObject, string, TB> query, string userName)
        {
            return query(socketObject, userName);
        }

        public static TR Query<TR, TB>(this SocketObject socketObject, Func<SocketObject, TB, string, TR> query, TB button, string userName)
            where TB : class, IDialPadItem
        {
            return query(socketObject, button, userName);
        }

        public static TR Query<TR>(this SocketObject socketObject, Func<SocketObject, TR> query)
        {
            return query(socketObject);
        }
    }
}
