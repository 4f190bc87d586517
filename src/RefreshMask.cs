/*
 * Bit flags of refresh sources; All holds both FixedUpdate and Timer.
 */
using System;

[Flags]
public enum RefreshMask
{
    FixedUpdate = 1,
    Timer = 2,
    All = 3
}
