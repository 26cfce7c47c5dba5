// Stand-in for the Sinput input library: controls by name on device slots. Gamepad controls are
// held by the host (Engine.Hold); the keyboard slot reads the keys that ControllerManager gives player 1.
using System;
using System.Collections.Generic;
using System.Linq;
using SinputSystems;
using UnityEngine;

public static class Sinput
{
    static readonly Dictionary<string, string> keyboardKeys = new Dictionary<string, string>
    {
        { "Up", "w" }, { "Left", "a" }, { "Down", "s" }, { "Right", "d" }, { "Fire1", "space" }
    };

    /// <summary>
    /// Whether the control is held on the slot, or on any slot
    /// </summary>
    public static bool GetButton(string control, InputDeviceSlot slot = InputDeviceSlot.any)
    {
        return Pressed(Input.held, control, slot);
    }

    /// <summary>
    /// Whether the control went down this frame on the slot, or on any slot
    /// </summary>
    public static bool GetButtonDown(string control, InputDeviceSlot slot = InputDeviceSlot.any)
    {
        return Pressed(Input.down, control, slot);
    }

    /// <summary>
    /// The slot on which the control went down this frame; any when none
    /// </summary>
    public static InputDeviceSlot GetSlotPress(string control)
    {
        return Enum.GetValues<InputDeviceSlot>().FirstOrDefault(s => s != InputDeviceSlot.any && GetButtonDown(control, s));
    }

    static bool Pressed(HashSet<string> keys, string control, InputDeviceSlot slot)
    {
        if (slot == InputDeviceSlot.any)
        {
            return Enum.GetValues<InputDeviceSlot>().Any(s => s != InputDeviceSlot.any && Pressed(keys, control, s));
        }
        if (slot == InputDeviceSlot.keyboard || slot == InputDeviceSlot.keyboardAndMouse)
        {
            return keyboardKeys.TryGetValue(control, out string key) && keys.Contains(key);
        }
        return keys.Contains(slot + "/" + control);
    }
}

namespace SinputSystems
{
    public enum InputDeviceSlot
    {
        any,
        keyboard,
        keyboardAndMouse,
        gamepad1,
        gamepad2,
        gamepad3,
        gamepad4,
        gamepad5,
        gamepad6,
        gamepad7,
        gamepad8
    }
}
