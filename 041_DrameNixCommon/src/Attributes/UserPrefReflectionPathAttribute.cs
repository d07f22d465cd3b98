/*
 * Attribute that carries one path string, set in the constructor and readable through Path.
 */
using System;

namespace DrameNix.Common.Attributes
{
    public class UserPrefReflectionPathAttribute : Attribute
    {
        public string Path { get; }

        public UserPrefReflectionPathAttribute(string path)
        {
            Path = path;
        }
    }
}
