// Stands in for the converters' base class CachedMarkupExtension, which no part holds: a markup
// extension whose ProvideValue hands out one cached instance per converter type.
using System;
using System.Collections.Concurrent;
using System.Windows.Markup;

namespace DrameNix.Common.Converters
{
    public abstract class CachedMarkupExtension : MarkupExtension
    {
        private static readonly ConcurrentDictionary<Type, object> Cache = new ConcurrentDictionary<Type, object>();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Cache.GetOrAdd(GetType(), _ => this);
        }
    }
}
