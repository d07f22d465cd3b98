/*
 * Shared base for connection strategies that take a typed request and produce a typed result. The
 * untyped Execute casts the request to T and hands it to the subclass's typed Execute. The
 * protected helpers decide whether an active connection is held or released, flatten parent
 * connections together with their children, and compare two leg lists by Id.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.Group.Contracts;
using MineTra.Contracts;

using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System.Collections.Generic;
using System.Linq;

using static DrameNix.Common.DialPadState.CallConnections.ConnectionStrategyType;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public abstract class ConnectionStrategyBase<T, TK> : IConnectionStrategy<T, TK>
        where T : IConnectionRequest
        where TK : IConnectionResult
    {
        protected readonly IAudioDeviceManager AudioDeviceManager;

        /// <summary>
        /// A request that is not a T makes the cast throw InvalidCastException.
        /// </summary>
        public IConnectionResult Execute(IConnectionRequest request)
        {
            return Execute((T)request);
        }

        protected ConnectionStrategyBase(IAudioDeviceManager audioDeviceManager)
        {
            AudioDeviceManager = audioDeviceManager;
        }

        protected void SetupHoldOrReleaseResult(IConnectionStore connectionStore, AudioDeviceTarget targetDevice,
            IConnection activeConnection, IConnectionResult result, bool dialToneAutoHold)
        {
            // A dial-tone connection is put on hold, by adding a new Hold-mode connection from the
            // store, when its mode is Release or Resume, or when its extension can hold and
            // auto-hold is on; otherwise it is released.
            if (activeConnection is ICloudDialToneConnection cdt)
            {
                if (cdt.InvokeMode == CloudDialToneInvokeMode.Release ||
                    cdt.InvokeMode == CloudDialToneInvokeMode.Resume ||
                    (cdt.Underlying is ICdtExtensionAppearanceModel { CanHold: true } && dialToneAutoHold))
                {
                    result.ToHold.Add(connectionStore.CreateFrom(cdt, targetDevice, CloudDialToneInvokeMode.Hold));
                }
                else
                {
                    result.ToRelease.Add(activeConnection);
                }
            }
            else if (activeConnection is ICloudDialToneBoxOnConnection boxOn)
            {
                // Before a box-on connection is released, a ReleaseCall box-on connection is
                // created on the incoming-call device; a group does the same for each box-on
                // child.
                connectionStore.CreateCloudDialToneBoxOnConnection(AudioDeviceManager.IncomingCallDevice, boxOn.Underlying,
                    CloudDialToneBoxedOnInvokeMode.ReleaseCall);

                result.ToRelease.Add(activeConnection);
            }
            else if (activeConnection is IGroupConnection group)
            {
                foreach (var c in group.Children.OfType<ICloudDialToneBoxOnConnection>())
                {
                    connectionStore.CreateCloudDialToneBoxOnConnection(AudioDeviceManager.IncomingCallDevice, c.Underlying,
                        CloudDialToneBoxedOnInvokeMode.ReleaseCall);
                }

                result.ToRelease.Add(activeConnection);
            }
            else
            {
                result.ToRelease.Add(activeConnection);
            }
        }

        /// <summary>
        /// Lazily yields target, then its direct children of type TM only, then the same for each
        /// additional item, skipping nulls. For example, target A with children B and C plus
        /// additional D with child E yields A, B, C, D, E.
        /// </summary>
        protected IEnumerable<TM> GetAllAndMergeToList<TM>(TM target, params TM[] additional)
            where TM : class, IParentConnection
        {
            if (target != null)
            {
                yield return target;
                foreach (var cdt in target.Children.OfType<TM>())
                {
                    yield return cdt;
                }
            }

            if (additional != null)
            {
                foreach (var t in additional.SelectMany(a => GetAllAndMergeToList(a)))
                {
                    yield return t;
                }
            }
        }

        /// <summary>
        /// True when both lists have the same count and every requested Id appears among the
        /// existing legs, in any order. For example, requested 2,1 against existing 1,2 is true,
        /// while 1 against 1,2 fails on count.
        /// </summary>
        protected bool AreConnectionsSame<TM>(IList<TM> requestedLegs, IList<TM> existingLegs)
            where TM : class, IParentConnection
        {
            if (requestedLegs.Count != existingLegs.Count)
            {
                return false;
            }

            return requestedLegs.Select(l => l.Id).All(a => existingLegs.Any(e => e.Id == a));
        }

        public abstract TK Execute(T request);
        public abstract ConnectionStrategyType StrategyType { get; }
    }
}
