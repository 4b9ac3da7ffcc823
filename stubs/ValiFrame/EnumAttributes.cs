// Stand-in for the framework's enum attributes (display names and the legacy names under which
// stored settings may still name a member or a type).
using System;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>The name the user interface shows for an enum member.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDisplayNameAttribute : Attribute
    {
        public EnumDisplayNameAttribute(string displayName) { DisplayName = displayName; }
        public string DisplayName { get; }
    }

    /// <summary>An earlier member name that stored settings may still hold.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class EnumLegacyValueAttribute : Attribute
    {
        public EnumLegacyValueAttribute(string value) { Value = value; }
        public string Value { get; }
    }

    /// <summary>An earlier display name that stored settings may still hold.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class EnumLegacyDisplayNameAttribute : Attribute
    {
        public EnumLegacyDisplayNameAttribute(string displayName) { DisplayName = displayName; }
        public string DisplayName { get; }
    }

    /// <summary>An earlier type name under which stored data may still name the type.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class FullyQualifiedLegacyTypeNameAttribute : Attribute
    {
        public FullyQualifiedLegacyTypeNameAttribute(string typeName) { TypeName = typeName; }
        public string TypeName { get; }
    }
}
