using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GarroZa;

namespace BRARATIA
{
    //Human for Human Dice mini game
    public class DiceHuman : Human
    {
        protected const float MAX_HEALTH = 250f;

        public DiceHuman(Model[] Models, Texture[] textures, string[] effects) : base(Models, textures, effects)
        {
            // The body stays where it is placed, with no gravity.
            EnableGravity = false;
            Health = MAX_HEALTH;
            // Starts on the non-looping "dead" clip at 250 health.
            SetAnimation("dead", false);
            Scale = Matrix.CreateScale(0.9f);
        }

        //Call when the human is hit by the alien ray
        public void Hit()
        {
            // Non-looping spasm reaction; Health is not changed here.
            SetAnimation("spasm", false);
        }
    }
}
