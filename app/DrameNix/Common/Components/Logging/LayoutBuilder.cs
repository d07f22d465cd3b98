/*
 * Builds NLog layouts through chained calls. JsonLayout() returns a new JsonLayoutBuilder, whose
 * constructor stores a fresh JsonLayout in the shared protected Layout field. Each setter casts
 * that field back to JsonLayout, changes one setting and returns the same builder. Build() returns
 * that same instance when the chain is done.
 */
using NLog;
using NLog.Layouts;

namespace DrameNix.Common.Components.Logging
{
    internal class LayoutBuilder
    {
        /// <summary>
        /// Holds the layout being configured. The JsonLayoutBuilder constructor is the only shown
        /// code that assigns it, so Build on a plain LayoutBuilder returns null. Build hands out
        /// this same object, so setter calls made after Build still change the returned layout.
        /// </summary>
        protected Layout Layout;

        /// <summary>
        /// Leaves this builder untouched and returns a separate builder with its own new
        /// JsonLayout.
        /// </summary>
        public JsonLayoutBuilder JsonLayout()
        {
            return new JsonLayoutBuilder();
        }

        public Layout Build()
        {
            return Layout;
        }
    }

    internal class JsonLayoutBuilder : LayoutBuilder
    {
        public JsonLayoutBuilder()
        {
            Layout = new JsonLayout();
        }

        /// <summary>
        /// Appends to the attribute list, so each call adds one more JSON field and repeated calls
        /// accumulate.
        /// </summary>
        public JsonLayoutBuilder Attribute(JsonAttribute value)
        {
            ((JsonLayout) Layout).Attributes.Add(value);
            return this;
        }

        public JsonLayoutBuilder EscapeForwardSlash(bool value = true)
        {
            ((JsonLayout)Layout).EscapeForwardSlash = value;
            return this;
        }

        public JsonLayoutBuilder ExcludeEmptyProperty(bool value = true)
        {
            ((JsonLayout)Layout).ExcludeEmptyProperties = value;
            return this;
        }

        /// <summary>
        /// Adds one name per call to the excluded set, so call it once for each property to drop.
        /// </summary>
        public JsonLayoutBuilder ExcludeProperty(string value)
        {
            ((JsonLayout)Layout).ExcludeProperties.Add(value);
            return this;
        }

        public JsonLayoutBuilder IncludeEventProperties(bool value = true)
        {
            ((JsonLayout)Layout).IncludeEventProperties = value;
            return this;
        }

        public JsonLayoutBuilder IncludeGdc(bool value = true)
        {
            ((JsonLayout)Layout).IncludeGdc = value;
            return this;
        }

        public JsonLayoutBuilder IncludeScopeProperties(bool value = true)
        {
            ((JsonLayout)Layout).IncludeScopeProperties = value;
            return this;
        }

        public JsonLayoutBuilder IndentJson(bool value = true)
        {
            ((JsonLayout)Layout).IndentJson = value;
            return this;
        }

        /// <summary>
        /// Stores the value as given, with no range check.
        /// </summary>
        public JsonLayoutBuilder MaxRecursionLimit(int value)
        {
            ((JsonLayout)Layout).MaxRecursionLimit = value;
            return this;
        }

        public JsonLayoutBuilder RenderEmptyObject(bool value = true)
        {
            ((JsonLayout)Layout).RenderEmptyObject = value;
            return this;
        }

        public JsonLayoutBuilder SuppressSpaces(bool value = true)
        {
            ((JsonLayout)Layout).SuppressSpaces = value;
            return this;
        }
    }
}
