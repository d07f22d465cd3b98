using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DrameNix.Tests.Components
{
    // An interface answered by a function of the member's name and arguments (the type's default
    // where it gives none); every call is kept.
    public class Fake : DispatchProxy
    {
        public Func<string, object[], object> On = (name, args) => null;
        public readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();

        public static T Of<T>(Func<string, object[], object> on = null)
        {
            var proxy = Create<T, Fake>();
            if (on != null) ((Fake)(object)proxy).On = on;
            return proxy;
        }

        public static List<(string Name, object[] Args)> CallsOf(object proxy) => ((Fake)proxy).Calls;

        /// <summary>The class built by its constructor with the services given, a stand-in for each other one.</summary>
        public static T Build<T>(params object[] given)
        {
            var ctor = typeof(T).GetConstructors().Single();
            return (T)ctor.Invoke(ctor.GetParameters().Select(p => given.FirstOrDefault(p.ParameterType.IsInstanceOfType)
                ?? StandIn(p.ParameterType)).ToArray());
        }

        // A service whose members name WPF types cannot be faked here: it gets none.
        private static object StandIn(Type type)
        {
            try { return DispatchProxy.Create(type, typeof(Fake)); }
            catch (System.IO.FileNotFoundException) { return null; }
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            lock (Calls) Calls.Add((method.Name, args));
            var result = On(method.Name, args);
            return result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void)
                ? Activator.CreateInstance(method.ReturnType)
                : result;
        }
    }
}
