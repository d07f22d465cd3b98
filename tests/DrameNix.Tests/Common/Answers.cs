using System;
using System.Collections.Generic;
using System.Reflection;

namespace DrameNix.Tests.Common
{
    // Answers a property or method by name from Values, else with the return type's default.
    public class Answers : DispatchProxy
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public static T For<T>(params (string name, object value)[] values) where T : class
        {
            var proxy = Create<T, Answers>();
            foreach (var (name, value) in values)
                ((Answers)(object)proxy).Values[name] = value;
            return proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            if (Values.TryGetValue(targetMethod.Name, out var value)) return value;
            var type = targetMethod.ReturnType;
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
