using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GarroZa;

namespace BRARATIA
{
    ////////////////////////////////////
    //  Alien
    //  Base class for all minigame aliens
    ////////////////////////////////////
    public class Alien : BRARATIAEntity
    {
        //Which player does this BRARATIAEntity belong to?
        protected int m_playerNumber;
        /// <summary>
        /// Zero-based player index, following the same convention as MiniGame.Winner.
        /// </summary>
        public int PlayerNumber
        {
            get { return m_playerNumber; }
            set { m_playerNumber = value; }
        }
        
        //Handle for the action for this alien (Input based)
        protected Handle m_actionHandle;

        public Handle ActionHandle
        {
            get { return m_actionHandle; } 
            set { m_actionHandle = value; }
        }

        //Minigame-based score
        protected int m_score;

        public int Score
        {
            get { return m_score; }
            set { m_score = value; }
        }

        //If true, use the AI implementation to set the action state for this alien
        protected bool m_ai;
        
        /// <summary>
        /// When true, the action state for this alien comes from the AI implementation, not from
        /// input.
        /// </summary>
        public bool AI
        {
            get { return m_ai; }
            set { m_ai = value; }
        }
        
        /// <summary>
        /// Resources are not loaded here; InitResources is called once the alien is placed in a
        /// minigame.
        /// </summary>
        public Alien(Model[] Models, Texture[] textures, string[] effects) : base(Models, textures, effects)
        {

        }

        //Used to indicate this Alien will be inserted into a minigame
        public virtual void InitResources() { }

        //Override this, but call base method for some common changes (specular)
        public override RenderEntry Render(float elapsedTime)
        {
            RenderEntry ret = base.Render(elapsedTime);
            // The base render can return null, and the glossiness is only set when there is an
            // entry.
            if (ret != null)
            {
                // Every alien gets the same 0.3 specular glossiness, so overrides should start
                // from this entry.
                ret.Glossiness = 0.3f;
            }
            return ret;
        }
    }
}
