using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GarroZa;

namespace BRARATIA
{
    //Abstract base for a mini game
    public abstract class MiniGame
    {
        //Max number of player controlled aliens per minigame
        public const int MAX_ALIENS = 4;

        //Minigame music
        public const string MINIGAME_MUSIC = "minigame";

        //Return the level file associated with this minigame
        public abstract string LevelFile { get; }

        //Run a specific context for the minigame
        protected StateMachine<MiniGame> m_FSM;
        public StateMachine<MiniGame> FSM
        {
            get { return m_FSM; }
        }

        //List of Aliens currently participating in the minigame
        protected List<Alien> m_Aliens = new List<Alien>();
        public List<Alien> Aliens
        {
            get { return m_Aliens; }
        }

        //
        // Which player won (zero-based index - 0 is player 1, etc)
        //
        protected int m_Winner = 0;
        /// <summary>
        /// Defaults to 0, which is player 1.
        /// </summary>
        public int Winner
        {
            get { return m_Winner; }
            set { m_Winner = value; }
        }

        //Level that the minigame is taking place in
        protected LevelDesc m_Level;
        public LevelDesc Level
        {
            get { return m_Level; }
        }
        
        /// <summary>
        /// Order matters: the level assets are loaded first, and only then is the renderer's
        /// current level taken as this game's level.
        /// </summary>
        public MiniGame()
        {
            //Set up the FSM
            m_FSM = new StateMachine<MiniGame>(this, GetInitialState(), null, GetGlobalState());

            //Load level assets that are required (eg. meshes, textures)
            Root.Instance.Application.LoadLevelAssets(LevelFile);
            m_Level = Root.Instance.Renderer.CurrentLevel; //Get that level
            
        }

        //Return the state to start the FSM with
        public abstract State<MiniGame> GetInitialState();

        //Return the state to set the FSM's GlobalState to
        public abstract State<MiniGame> GetGlobalState();
        
        //Method that will populate this minigame. Map this to the controllers
        public abstract void AddPlayer(int playerNumber, Handle actionHandle, bool AI);

        //Once all entities are configured, hand off handles to their UIs
        public virtual void Initialize()
        {
        }

        //Start minigame music
        protected Cue m_music;
        public void StartMusic()
        {
            // A new loop only starts when there is no cue or it has stopped, so repeated calls
            // never stack music.
            if (m_music == null || !m_music.IsPlaying)
            {
                m_music = Root.Instance.SoundManager.PlayLoop(MINIGAME_MUSIC);
            }
        }

        //Stop minigame music
        public void StopMusic()
        {
            // The cue reference is kept after stopping. A later StartMusic sees it is not playing
            // and starts a fresh loop.
            if (m_music != null)
            {
                Root.Instance.SoundManager.StopLoop(m_music);
            }
        }

        //Update this minigame
        public virtual void Update(float elapsedTime)
        {
            m_FSM.Update(elapsedTime);
        }
    }
}
