/*
 * Base for connections that own child connections. Add and Remove keep each child's Parent pointer
 * in step with the Children list. Every count, device and match query combines the parent's own
 * answer with its children's. Logging prints the parent's own line followed by one indented line
 * per child.
 */
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public abstract class ParentConnectionBase : ConnectionBase, IParentConnection
    {
        protected ParentConnectionBase(IConnectionUnderlying underlying, AudioDeviceTarget device) : base(underlying, device)
        {
            Children = new List<IChildConnection>();
        }

        public IList<IChildConnection> Children { get; }

        /// <summary>
        /// Sets Parent before adding. A child added twice appears twice in the list, so counts
        /// include it twice.
        /// </summary>
        public void Add(IChildConnection connection)
        {
            connection.Parent = this;
            Children.Add(connection);
        }

        public void Remove(IChildConnection connection)
        {
            // Parent is cleared only if the child was actually in the list, so removing an unknown
            // child changes nothing.
            if (Children.Remove(connection))
            {
                connection.Parent = null;
            }
        }

        public int Count()
        {
            return Children.Count;
        }

        public override int CountConnection(CallType[] connectionTypes)
        {
            // Totals are sums. If the parent's own count is 1 and two children count 1 each, the
            // result is 3, subject to each child's own counting rules.
            return base.CountConnection(connectionTypes) + Children.Sum(c => c.CountConnection(connectionTypes));
        }

        public override int CountConnection(CallType[] connectionTypes, IList<string> ids)
        {
            return base.CountConnection(connectionTypes, ids) + Children.Sum(c => c.CountConnection(connectionTypes, ids));
        }

        public override int CountConnection(IList<string> ids, CallType connectionType, IList<AudioDeviceTarget> devices)
        {
            return base.CountConnection(ids, connectionType, devices) + Children.Sum(c => c.CountConnection(ids, connectionType, devices));
        }

        public override IEnumerable<KeyValuePair<AudioDeviceTarget, CallType>> GetUsedDevices()
        {
            // Union removes duplicate device and call-type pairs, so two children on the same
            // device and type report it once.
            return base.GetUsedDevices().Union(Children.SelectMany(c => c.GetUsedDevices()));
        }

        public override IConnection Match(string id)
        {
            var match = base.Match(id);
            if (match != null)
            {
                return match;
            }

            // Returns the child whose Match found something, not the object that Match returned
            // from inside it.
            return Children.FirstOrDefault(c => c.Match(id) != null);
        }

        public override T Match<T>(string id)
        {
            var match = base.Match<T>(id);
            if (match != null)
            {
                return match;
            }

            // Only children that are themselves T are searched, so a T nested below a child of
            // another type is not found.
            return Children.OfType<T>().FirstOrDefault(c => c.Match<T>(id) != null);
        }

        public override IConnection Match(AudioDeviceTarget deviceTarget, CallType connectionType)
        {
            var match = base.Match(deviceTarget, connectionType);
            if (match != null)
            {
                return match;
            }

            return Children.FirstOrDefault(c => c.Match(deviceTarget, connectionType) != null);
        }

        public override IEnumerable<IConnection> Match(params CallType[] connectionTypes)
        {
            // Union also drops repeated connections from the combined list.
            return base.Match(connectionTypes).Union(Children.SelectMany(c => c.Match(connectionTypes)));
        }

        public override string GenerateLog(string identifier)
        {
            if (Children.Any())
            {
                // Each child's log line follows a newline and an indented dash prefix. A null
                // child log becomes an empty string.
                return LogOwnConnectionInfo() + " \n  -- " + string.Join("\n  -- ", Children.Select(x => x.GenerateLog(identifier) ?? ""));
            }

            return LogOwnConnectionInfo();
        }

        protected abstract string LogOwnConnectionInfo();
    }
}
