/*
 * Shared base for connection strategies. The untyped Execute casts the request to the strategy's
 * own request type and calls the typed Execute that each subclass supplies. The helpers build
 * hold-or-release outcomes for an active connection, flatten parent connections with their
 * children, and compare two leg lists by Id.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;
using System.Collections.Generic;
using System.Linq;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public abstract class ConnectionStrategyBase<T, TK> : IConnectionStrategy<T, TK>
        where T : IConnectionRequest where TK : IConnectionResult
    {
        protected readonly IAudioDeviceManager AudioDeviceManager;
        /// <summary>
        /// A request whose runtime type is not T makes this cast throw InvalidCastException.
        /// </summary>
        public IConnectionResult Execute(IConnectionRequest request)
        {
            return Execute((T)request);
        }

        public abstract TK Execute(T request);

        public abstract ConnectionStrategyType StrategyType { get; } 
        
        protected ConnectionStrategyBase(IAudioDeviceManager audioDeviceManager)
        {
            AudioDeviceManager = audioDeviceManager;
        } 

        /// <summary>
        /// Chooses hold or release by connection type. For a cloud dial tone in SpeedDial or
        /// ClickToConf mode, the connection goes to hold. In other modes it goes to hold only when
        /// the underlying is an ICdtExtensionAppearanceModel with CanHold true and dialToneAutoHold
        /// is true; otherwise it is released.
        /// </summary>
        protected void SetupHoldOrReleaseResult(IConnectionStore connectionStore, AudioDeviceTarget targetDevice, 
            IConnection activeConnection, IConnectionResult result, bool dialToneAutoHold)
        {
            if (activeConnection is CloudDialToneConnection cloudDialTone)
            {
                if (cloudDialTone.InvokeMode != CloudDialToneInvokeMode.SpeedDial &&
                    cloudDialTone.InvokeMode != CloudDialToneInvokeMode.ClickToConf)
                {
                    if (!(cloudDialTone.Underlying is ICdtExtensionAppearanceModel cdt
                            && cdt.CanHold
                            && dialToneAutoHold))
                    {
                        result.ToRelease.Add(activeConnection);
                        return;
                    }
                }
                // The held copy is created on targetDevice, not on the connection's own device.
                result.ToHold.Add(connectionStore.CreateFrom(cloudDialTone,
               targetDevice, CloudDialToneInvokeMode.Hold));
                
            }
            else if (activeConnection is CloudDialToneBoxOnConnection boxedOn)
            {
                // The box-on connection is recreated in Hold mode on the incoming-call device, and
                // the original is released.
                connectionStore.CreateCloudDialToneBoxOnConnection(
                    AudioDeviceManager.IncomingCallDevice,
                    boxedOn.Underlying,
                    CloudDialToneBoxedOnInvokeMode.Hold);
                result.ToRelease.Add(activeConnection);
            }
            else if (activeConnection is GroupConnection groupBoxOn)
            {
                // Only direct children that are box-on connections get held copies; the whole
                // group is then released.
                foreach (var child in groupBoxOn.Children.OfType<CloudDialToneBoxOnConnection>())
                {
                    connectionStore.CreateCloudDialToneBoxOnConnection(
                        AudioDeviceManager.IncomingCallDevice,
                        child.Underlying,
                        CloudDialToneBoxedOnInvokeMode.Hold);
                }

                result.ToRelease.Add(activeConnection);
            }
            else
            {
                result.ToRelease.Add(activeConnection);
            }
        }

        /// <summary>
        /// Yields target, then its direct children of type TM, then the same for each additional
        /// entry in order. Only one level of children is included, and a null target or null entry
        /// contributes nothing. Example: target A with children B and C, plus additional D with no
        /// children, gives A, B, C, D. Enumeration is lazy, so nothing runs until a caller
        /// iterates.
        /// </summary>
        protected IEnumerable<TM> GetAllAndMergeToList<TM>(TM target, params TM[] additional) where TM : class, IParentConnection
        {
            if (target != null)
            {
                yield return target;

                foreach (TM child in target.Children.OfType<TM>())
                {
                    yield return child;
                }
            }
            if (additional != null)
            {
                foreach (TM con in additional.SelectMany(a => GetAllAndMergeToList<TM>(a)))
                {
                    yield return con;
                }
            }
        }
        /// <summary>
        /// Lists count as the same when the counts match and every requested Id appears among the
        /// existing Ids; order is ignored. Example: [1,2] against [2,1] gives true, while [1,2]
        /// against [1] fails the count check.
        /// </summary>
        protected bool AreConnectionsSame<TM> (IList<TM> requestedLegs, IList<TM> existingLegs) where TM: class, IParentConnection
        {
            if (requestedLegs.Count != existingLegs.Count)
            {
                return false;
            }

            return requestedLegs.Select(l => l.Id)
                .All(a => existingLegs.Any(e => e.Id == a));
        }
    }
}
