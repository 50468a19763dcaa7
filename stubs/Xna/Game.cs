// Stands in for XNA Framework 3.1 (Microsoft.Xna.Framework): Game, GameTime, GraphicsDeviceManager, and the
// GamerServices and Media namespaces (imported by some files, nothing used from them).
// Does: Run() calls Initialize() once, then steps Update/Draw at a fixed 60 Hz in real time until Exit(), and reads the
//   terminal's keys meanwhile; Tick() (stand-in extra, for tests) calls Initialize() on its first call, then runs one
//   Update+Draw at once. After each Draw the game calls GraphicsDevice.Present(), which prints the screen line.
// Doesn't: open a window, create a real device, or offer components, services or events other than Exiting.
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Time of the current step: always one fixed step (1/60 s) of game time.
    /// </summary>
    public class GameTime
    {
        private TimeSpan m_elapsedGameTime;

        internal GameTime(TimeSpan elapsedGameTime) { m_elapsedGameTime = elapsedGameTime; }

        public TimeSpan ElapsedGameTime { get { return m_elapsedGameTime; } }
    }

    /// <summary>
    /// The game: a fixed-step loop over Update and Draw.
    /// </summary>
    public class Game : IDisposable
    {
        /// <summary>Most Update steps run to catch up before the clock is reset (XNA's "running slowly").</summary>
        private const int MaxCatchUpSteps = 5;

        private ContentManager m_content = new ContentManager();
        private GraphicsDeviceManager m_graphics;
        /// <summary>XNA's fixed step: 60 Update steps a second.</summary>
        private static readonly TimeSpan s_targetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        private bool m_initialized;
        private bool m_exiting;

        /// <summary>Raised once, when Exit() is called.</summary>
        public event EventHandler Exiting;

        public ContentManager Content { get { return m_content; } }
        /// <summary>No window, no pointer: accepted, not kept.</summary>
        public bool IsMouseVisible { set { } }

        /// <summary>Set by the GraphicsDeviceManager created for this game.</summary>
        internal GraphicsDeviceManager GraphicsManager { set { m_graphics = value; } }

        protected virtual void Initialize() { LoadContent(); }
        protected virtual void LoadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Runs the game in real time, one fixed step at a time, until Exit() is called.
        /// </summary>
        public void Run()
        {
            bool treatControlC = false;
            bool terminal = !Console.IsInputRedirected;
            if (terminal)
            {
                treatControlC = Console.TreatControlCAsInput;
                Console.TreatControlCAsInput = true;
                Keyboard.StartTerminalReader();
            }
            try
            {
                EnsureInitialized();
                Stopwatch clock = Stopwatch.StartNew();
                TimeSpan due = s_targetElapsedTime;
                while (!m_exiting)
                {
                    TimeSpan now = clock.Elapsed;
                    if (now < due)
                    {
                        Thread.Sleep(due - now);
                        continue;
                    }
                    int steps = 0;
                    while (now >= due && steps < MaxCatchUpSteps && !m_exiting)
                    {
                        DoUpdate();
                        due += s_targetElapsedTime;
                        steps++;
                    }
                    if (now >= due)
                    {
                        due = now + s_targetElapsedTime;
                    }
                    if (!m_exiting)
                    {
                        DoDraw();
                    }
                }
            }
            finally
            {
                if (terminal)
                {
                    Console.TreatControlCAsInput = treatControlC;
                }
            }
        }

        /// <summary>
        /// Stand-in extra, for tests: Initialize() on the first call, then one Update and one Draw at once.
        /// Does nothing once Exit() was called.
        /// </summary>
        public void Tick()
        {
            EnsureInitialized();
            if (!m_exiting)
            {
                DoUpdate();
                DoDraw();
            }
        }

        /// <summary>Ends the game: Run() returns after the current step.</summary>
        public void Exit()
        {
            if (!m_exiting)
            {
                m_exiting = true;
                if (Exiting != null)
                {
                    Exiting(this, EventArgs.Empty);
                }
            }
        }

        public void Dispose() { }

        private void EnsureInitialized()
        {
            if (!m_initialized)
            {
                m_initialized = true;
                if (m_graphics != null)
                {
                    m_graphics.ApplyChanges();
                }
                Initialize();
            }
        }

        private void DoUpdate()
        {
            Keyboard.NextFrame();
            Update(new GameTime(s_targetElapsedTime));
        }

        private void DoDraw()
        {
            Draw(new GameTime(s_targetElapsedTime));
            if (m_graphics != null)
            {
                m_graphics.GraphicsDevice.Present();
            }
        }
    }

    /// <summary>
    /// Holds the game's (drawing-nothing) graphics device and the preferred back-buffer settings.
    /// </summary>
    public class GraphicsDeviceManager
    {
        private GraphicsDevice m_device = new GraphicsDevice();
        private int m_preferredBackBufferWidth = 800;
        private int m_preferredBackBufferHeight = 600;

        public GraphicsDeviceManager(Game game)
        {
            if (game == null)
            {
                throw new ArgumentNullException("game");
            }
            game.GraphicsManager = this;
        }

        public GraphicsDevice GraphicsDevice { get { return m_device; } }
        public int PreferredBackBufferWidth { set { m_preferredBackBufferWidth = value; } }
        public int PreferredBackBufferHeight { set { m_preferredBackBufferHeight = value; } }
        /// <summary>No window and no shaders: these are accepted, not kept.</summary>
        public bool IsFullScreen { set { } }
        public bool PreferMultiSampling { set { } }
        public ShaderProfile MinimumVertexShaderProfile { set { } }
        public ShaderProfile MinimumPixelShaderProfile { set { } }

        /// <summary>Gives the device the preferred back-buffer size (also done when the game starts).</summary>
        public void ApplyChanges()
        {
            m_device.SetBackBuffer(m_preferredBackBufferWidth, m_preferredBackBufferHeight);
        }
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>XNA 3.1 has this namespace; nothing in it is used here.</summary>
    internal static class NamespacePlaceholder { }
}

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>XNA 3.1 has this namespace; nothing in it is used here.</summary>
    internal static class NamespacePlaceholder { }
}
