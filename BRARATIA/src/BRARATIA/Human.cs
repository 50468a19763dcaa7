/*
 * Base for humans in the minigames; it only adds a Health value that subclasses set, such as 250
 * in DiceHuman.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GarroZa;

namespace BRARATIA
{
    public class Human : BRARATIAEntity
    {
        protected float m_health;
        public float Health
        {
            get { return m_health; }
            set { m_health = value; }
        }

        public Human(Model[] Models, Texture[] textures, string[] effects) : base(Models, textures, effects)
        {

        }
    }
}
