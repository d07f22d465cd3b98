/*
 * Layered request contracts. The base holds the invoke source, strategy type, an optional target
 * device and an await-queue flag. The generic level adds a settable result callback and a
 * post-execution hook. The top level adds a typed source and a struct-constrained invoke mode.
 */
using System;
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public interface IConnectionRequest : ILogInfo
    {
        InvokeSource InvokeSource { get; }
        ConnectionStrategyType StrategyType { get; }
        AudioDeviceTarget? TargetDevice { get; }
        bool AwaitQueueTask { get; }
    }

    public interface IConnectionRequest<T> : IConnectionRequest where T : IConnectionResult
    {
        Action<T> ExecuteResult { get; set; }

        void PostExecution(T result);
    }

    public interface IConnectionRequest<out T, out TK, TX> : IConnectionRequest<TX>
        where T : IConnectionUnderlying
        where TK : struct
        where TX : IConnectionResult
    {
        T Source { get; }
        TK InvokeMode { get; }
    }
}
