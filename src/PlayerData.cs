/*
 * Declares the button indices and the input struct that each client sends every tick.
 */
using System;
using System.Runtime.InteropServices;
using Fusion;
using UnityEngine;

[Flags]
public enum InputButton
{
    /// <summary>
    /// The values run from 0 (Jump) to 7 (RNskill) in the order they are declared.
    /// </summary>
    Jump,
    Dig_up,
    Dig_down,
    Dig_left,
    Dig_right,
    Shoot,
    Dodge,
    RNskill
}

/// <summary>
/// Buttons take 4 bytes at offset 0 and Direction takes two floats (8 bytes) at offset 4, so the
/// total is 12 bytes, which is the 3 four-byte words declared below.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 12)]
[NetworkInputWeaved(3)]
public struct NetInput : INetworkInput
{
    [FieldOffset(0)]
    public NetworkButtons Buttons;
    [FieldOffset(4)]
    public Vector2 Direction;
}
