// Stand-in for the framework's enum attributes (display names and earlier names under which stored
// values may still appear), as ProductDefines.cs of folder 012 uses them.
using System;

namespace TelbeRen.ValiFrame.Base
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDisplayNameAttribute : Attribute
    {
        public EnumDisplayNameAttribute(string displayName) { DisplayName = displayName; }
        public string DisplayName { get; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class EnumLegacyValueAttribute : Attribute
    {
        public EnumLegacyValueAttribute(string value) { Value = value; }
        public string Value { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class EnumLegacyDisplayNameAttribute : Attribute
    {
        public EnumLegacyDisplayNameAttribute(string displayName) { DisplayName = displayName; }
        public string DisplayName { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class FullyQualifiedLegacyTypeNameAttribute : Attribute
    {
        public FullyQualifiedLegacyTypeNameAttribute(string typeName) { TypeName = typeName; }
        public string TypeName { get; }
    }
}
