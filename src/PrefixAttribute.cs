using System;

/// <summary>
/// Editor label of an ability: its name, a description and whether the prefix is shown.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class PrefixAttribute : Attribute
{
    public enum PrefixType { Default, Show }

    public readonly string name;
    public readonly string description;
    public readonly PrefixType type;

    public PrefixAttribute(string name, string description = null, PrefixType type = default)
    {
        this.name = name;
        this.description = description;
        this.type = type;
    }
}
