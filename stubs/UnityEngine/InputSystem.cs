// Stands in for Unity's Input System: the keyboard and mouse state of the current frame. The console
// presses keys for one frame (see PlayerConsole); there is no pointer to move.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu, Escape,
        LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete, CapsLock, NumLock, PrintScreen, ScrollLock, Pause,
        NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public class ButtonControl
    {
        readonly Keyboard keyboard;
        readonly Key[] keys;

        internal ButtonControl(Keyboard keyboard, params Key[] keys)
        {
            this.keyboard = keyboard;
            this.keys = keys;
        }

        bool Any(HashSet<Key> set)
        {
            foreach (Key k in keys)
                if (set.Contains(k))
                    return true;
            return keys.Length == 0 && set.Count > 0;
        }

        public bool isPressed { get { return Any(keyboard.held); } }
        /// <summary>
        /// This is the same test as isPressed, unlike the Input System, where it is true only in
        /// the frame the press began.
        /// </summary>
        public bool wasPressedThisFrame { get { return Any(keyboard.held); } }
        public bool wasReleasedThisFrame { get { return Any(keyboard.released); } }
    }

    public class KeyControl : ButtonControl
    {
        internal KeyControl(Keyboard keyboard, Key key) : base(keyboard, key) { }
    }

    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();

        internal readonly HashSet<Key> held = new HashSet<Key>();
        internal readonly HashSet<Key> released = new HashSet<Key>();

        public KeyControl this[Key key] { get { return new KeyControl(this, key); } }
        public KeyControl f3Key { get { return this[Key.F3]; } }
        public KeyControl leftShiftKey { get { return this[Key.LeftShift]; } }
        public KeyControl rightShiftKey { get { return this[Key.RightShift]; } }
        public ButtonControl ctrlKey { get { return new ButtonControl(this, Key.LeftCtrl, Key.RightCtrl); } }
        public ButtonControl shiftKey { get { return new ButtonControl(this, Key.LeftShift, Key.RightShift); } }
        public ButtonControl anyKey { get { return new ButtonControl(this); } }

        // Keys pressed now are held for the rest of this frame and released at the next one.
        public void Press(params Key[] keys)
        {
            foreach (Key k in keys)
                held.Add(k);
        }

        internal void NextFrame()
        {
            released.Clear();
            released.UnionWith(held);
            held.Clear();
        }
    }

    public class Vector2Control
    {
        /// <summary>
        /// This always gives (0, 0), unlike the Input System, which reports where the pointer is.
        /// </summary>
        public Vector2 ReadValue() { return new Vector2(0, 0); }
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control();
    }
}
