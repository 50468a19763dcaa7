// Stands in for XNA Framework 3.1 (Microsoft.Xna.Framework.Input, and PlayerIndex): keyboard, mouse and game pads.
// Does: the keyboard reports the keys typed in the terminal that runs the game (read only while Game.Run runs and
//   stdin is a terminal); a typed key reads as down for 6 frames (0.1 s at 60 Hz) after it was last typed, then up.
//   Ctrl+<key> reads as LeftControl and Alt+<key> as RightAlt (a terminal can't send them alone). Tests press keys with
//   Keyboard.Type(key), the same path. Frames are counted by Game, one per Update step.
// Doesn't: see a mouse (it stays still at (0,0), no button) or a game pad (none is connected).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Player (and game pad) number; used as an array index, so One is 0.
    /// </summary>
    public enum PlayerIndex
    {
        One = 0,
        Two = 1,
        Three = 2,
        Four = 3,
    }
}

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// The keys the game and engine bind, with XNA's (Windows virtual-key) values; these equal the System.ConsoleKey values of the same keys.
    /// </summary>
    public enum Keys
    {
        Enter = 13, Escape = 27, Space = 32,
        Left = 37, Up = 38, Right = 39, Down = 40,
        A = 65, D = 68, P = 80, S = 83, W = 87,
        LeftControl = 162, RightAlt = 165,
    }

    public enum ButtonState
    {
        Released = 0,
        Pressed = 1,
    }

    /// <summary>
    /// The keyboard: keys typed in the terminal, or pressed by tests with Type.
    /// </summary>
    public static class Keyboard
    {
        /// <summary>Frames a typed key stays down.</summary>
        private const int HeldFrames = 6;

        private static readonly object s_lock = new object();
        private static readonly Dictionary<Keys, int> s_typedAt = new Dictionary<Keys, int>();
        private static int s_frame;
        private static Thread s_reader;

        public static KeyboardState GetState()
        {
            List<Keys> down = new List<Keys>();
            lock (s_lock)
            {
                foreach (KeyValuePair<Keys, int> typed in s_typedAt)
                {
                    // A key typed at frame f reads down while s_frame is within 6 of f, whether or
                    // not it is still held. XNA instead reports whether the key is physically down
                    // at the moment of the call.
                    if (s_frame - typed.Value <= HeldFrames)
                    {
                        down.Add(typed.Key);
                    }
                }
            }
            return new KeyboardState(down);
        }

        /// <summary>
        /// Stand-in extra: presses the key as if typed now; it reads as down for the next 6 frames.
        /// </summary>
        public static void Type(Keys key)
        {
            lock (s_lock)
            {
                s_typedAt[key] = s_frame;
            }
        }

        /// <summary>Called by Game before each Update step.</summary>
        internal static void NextFrame()
        {
            lock (s_lock)
            {
                s_frame++;
            }
        }

        /// <summary>
        /// Called by Game.Run: starts the background reader of the terminal, once, if stdin is a terminal.
        /// </summary>
        internal static void StartTerminalReader()
        {
            if (s_reader != null || Console.IsInputRedirected)
            {
                return;
            }
            s_reader = new Thread(ReadTerminal);
            s_reader.IsBackground = true;
            s_reader.Name = "Keyboard terminal reader";
            s_reader.Start();
        }

        private static void ReadTerminal()
        {
            while (true)
            {
                ConsoleKeyInfo info = Console.ReadKey(true);
                // Only the modifier is reported here, so the key typed with Ctrl or Alt never
                // reads as down.
                if ((info.Modifiers & ConsoleModifiers.Control) != 0)
                {
                    Type(Keys.LeftControl);
                }
                else if ((info.Modifiers & ConsoleModifiers.Alt) != 0)
                {
                    Type(Keys.RightAlt);
                }
                else if (Enum.IsDefined(typeof(Keys), (int)info.Key))
                {
                    Type((Keys)info.Key);
                }
            }
        }
    }

    /// <summary>
    /// The keys down when Keyboard.GetState was called.
    /// </summary>
    public struct KeyboardState
    {
        private readonly List<Keys> m_down;

        internal KeyboardState(List<Keys> down) { m_down = down; }

        public bool IsKeyDown(Keys key) { return m_down != null && m_down.Contains(key); }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }

    /// <summary>
    /// The mouse: it never moves and no button is pressed.
    /// </summary>
    public static class Mouse
    {
        public static MouseState GetState() { return new MouseState(); }

        /// <summary>No pointer to move: the mouse stays at (0,0).</summary>
        public static void SetPosition(int x, int y) { }
    }

    public struct MouseState
    {
        public int X { get { return 0; } }
        public int Y { get { return 0; } }
        public int ScrollWheelValue { get { return 0; } }
        public ButtonState LeftButton { get { return ButtonState.Released; } }
        public ButtonState MiddleButton { get { return ButtonState.Released; } }
        public ButtonState RightButton { get { return ButtonState.Released; } }
        public ButtonState XButton1 { get { return ButtonState.Released; } }
        public ButtonState XButton2 { get { return ButtonState.Released; } }
    }

    /// <summary>
    /// Game pads: none is connected.
    /// </summary>
    public static class GamePad
    {
        /// <summary>
        /// playerIndex is ignored here and every pad reads as disconnected, while XNA returns the
        /// state of the pad that was asked for.
        /// </summary>
        public static GamePadState GetState(PlayerIndex playerIndex) { return new GamePadState(); }
    }

    /// <summary>
    /// A disconnected pad: sticks centred, triggers and buttons released.
    /// </summary>
    public struct GamePadState
    {
        public bool IsConnected { get { return false; } }
        public GamePadThumbSticks ThumbSticks { get { return new GamePadThumbSticks(); } }
        public GamePadTriggers Triggers { get { return new GamePadTriggers(); } }
        public GamePadButtons Buttons { get { return new GamePadButtons(); } }
        public GamePadDPad DPad { get { return new GamePadDPad(); } }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get { return Vector2.Zero; } }
        public Vector2 Right { get { return Vector2.Zero; } }
    }

    public struct GamePadTriggers
    {
        public float Left { get { return 0f; } }
        public float Right { get { return 0f; } }
    }

    public struct GamePadButtons
    {
        public ButtonState A { get { return ButtonState.Released; } }
        public ButtonState B { get { return ButtonState.Released; } }
        public ButtonState X { get { return ButtonState.Released; } }
        public ButtonState Y { get { return ButtonState.Released; } }
        public ButtonState Back { get { return ButtonState.Released; } }
        public ButtonState Start { get { return ButtonState.Released; } }
        public ButtonState LeftShoulder { get { return ButtonState.Released; } }
        public ButtonState RightShoulder { get { return ButtonState.Released; } }
        public ButtonState LeftStick { get { return ButtonState.Released; } }
        public ButtonState RightStick { get { return ButtonState.Released; } }
        public ButtonState BigButton { get { return ButtonState.Released; } }
    }

    public struct GamePadDPad
    {
        public ButtonState Up { get { return ButtonState.Released; } }
        public ButtonState Down { get { return ButtonState.Released; } }
        public ButtonState Left { get { return ButtonState.Released; } }
        public ButtonState Right { get { return ButtonState.Released; } }
    }
}
