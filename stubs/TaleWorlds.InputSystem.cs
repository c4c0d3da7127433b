// Stand-in of the game's TaleWorlds.InputSystem: the host side holds the keys down.
using System.Collections.Generic;

namespace TaleWorlds.InputSystem
{
    public enum InputKey
    {
        F,
        V,
        LeftMouseButton
    }

    public static class Input
    {
        public static readonly HashSet<InputKey> HeldKeys = new HashSet<InputKey>();

        public static bool IsPressed(InputKey key) => HeldKeys.Contains(key);
    }
}
