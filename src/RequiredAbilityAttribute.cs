using System;

/// <summary>
/// Editor note of the abilities this one needs on the same animal.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class RequiredAbilityAttribute : Attribute
{
    public readonly Type[] abilities;

    public RequiredAbilityAttribute(params Type[] abilities)
    {
        this.abilities = abilities;
    }
}
