using System;
using System.IO;
using System.Linq;
using BRARATIA;
using GarroZa;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRARATIA.Tests
{
    /// <summary>
    /// The game as Program.Main builds it, stepped frame by frame, with keys typed through the XNA stand-in
    /// and the printed screen lines captured.
    /// </summary>
    public class GameSession : IDisposable
    {
        public const int FramesPerSecond = 60;

        private readonly StringWriter m_screen = new StringWriter();
        /// <summary>
        /// The real console is saved before redirection so Dispose can restore it.
        /// </summary>
        private readonly TextWriter m_console = Console.Out;
        private bool m_exited;

        public BRARATIAApplication App { get; private set; }
        public MainScreen MainScreen { get { return App.MainScreen; } }
        public bool Exited { get { return m_exited; } }

        public GameSession()
        {
            // So that relative paths resolve against the test output folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            // Console output is process-wide, which is why test parallelization is off for the
            // assembly; from here on this session's lines are captured.
            Console.SetOut(m_screen);
            App = new BRARATIAApplication();
            App.Exiting += delegate { m_exited = true; };
        }

        /// <summary>The screen lines printed so far.</summary>
        public string[] Lines
        {
            // A trailing carriage return is trimmed so either newline style splits the same; blank
            // lines are dropped.
            get { return m_screen.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray(); }
        }

        /// <summary>The last printed screen line.</summary>
        public string Screen { get { return Lines.LastOrDefault() ?? ""; } }

        public void Step(int frames)
        {
            // Stepping stops as soon as the app exits, so no tick runs after Exiting.
            for (int i = 0; i < frames && !m_exited; ++i)
            {
                App.Tick();
            }
        }

        /// <summary>
        /// The fraction of a frame is dropped: 5.5 s is 330 frames, 12 s is 720.
        /// </summary>
        public void Seconds(float seconds) { Step((int)(seconds * FramesPerSecond)); }

        /// <summary>Types a key and steps until it has been let go.</summary>
        public void Press(Keys key)
        {
            Keyboard.Type(key);
            Step(8);
        }

        /// <summary>Steps until the condition holds; false when it didn't within the time.</summary>
        public bool Until(Func<bool> condition, float maxSeconds)
        {
            // The check runs before each tick, so a condition already true costs no frames.
            for (int i = 0; i < maxSeconds * FramesPerSecond && !m_exited; ++i)
            {
                if (condition())
                {
                    return true;
                }
                App.Tick();
            }
            // One last check after the final tick, so a condition met on that tick still counts.
            return condition();
        }

        /// <summary>Leaves the splash for the title, then the title for the join screen.</summary>
        public void ToJoinScreen()
        {
            Assert.True(Until(() => Screen.Contains("Press A to begin"), 10));
            Press(Keys.Space);
            Assert.Contains("Press A to join", Screen);
        }

        public void Dispose()
        {
            // The console comes back before the app is disposed, so anything printed during
            // disposal is not captured.
            Console.SetOut(m_console);
            App.Dispose();
        }
    }
}
