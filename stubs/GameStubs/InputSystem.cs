// Stand-in for Unity's Input System: the keyboard sees the keys the host pressed in the current frame.
// A Key and a KeyCode are one key where their names agree, case aside (Backquote and BackQuote).
using System;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Escape, Backspace, Insert, Delete, Home, End, PageUp, PageDown,
        Digit0, Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();

        public KeyControl this[Key key] { get { return new KeyControl(key); } }
        public KeyControl f5Key { get { return this[Key.F5]; } }
        public KeyControl f6Key { get { return this[Key.F6]; } }
        public KeyControl insertKey { get { return this[Key.Insert]; } }
        public KeyControl backquoteKey { get { return this[Key.Backquote]; } }
    }

    public class InputAction
    {
        public struct CallbackContext { }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class KeyControl
    {
        private readonly Key _key;

        internal KeyControl(Key key)
        {
            _key = key;
        }

        public bool wasPressedThisFrame
        {
            get { return Input.PressedThisFrame.Any(k => string.Equals(k.ToString(), _key.ToString(), StringComparison.OrdinalIgnoreCase)); }
        }
    }
}
