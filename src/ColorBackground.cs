using System;

/// <summary>
/// Editor colouring of a field by what it is for.
/// </summary>
public class ColorBackground : Attribute
{
    public enum ColorType { DebugOnly, GUI, ModelDependent }

    public readonly ColorType type;

    public ColorBackground(ColorType type)
    {
        this.type = type;
    }
}
