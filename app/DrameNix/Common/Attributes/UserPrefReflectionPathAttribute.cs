/*
 * Attribute holding one path string, set at construction and read-only through Path.
 */
namespace DrameNix.Common.Attributes {
    using System;

    public class UserPrefReflectionPathAttribute : Attribute {
        public UserPrefReflectionPathAttribute(string path) {
            Path = path;
        }

        public string Path { get; }
    }
}
