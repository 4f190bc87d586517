using System;

/// <summary>
/// Editor note of the animation an ability plays: its name, the animator parameter that drives it,
/// the move type it belongs to and a tag.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class UsesAnimationAttribute : Attribute
{
    public enum MoveType { All }

    public readonly string animation;
    public readonly string parameter;
    public readonly MoveType moveType;
    public string tag;

    public UsesAnimationAttribute(string animation = "", string parameter = "", MoveType moveType = MoveType.All)
    {
        this.animation = animation;
        this.parameter = parameter;
        this.moveType = moveType;
    }
}
