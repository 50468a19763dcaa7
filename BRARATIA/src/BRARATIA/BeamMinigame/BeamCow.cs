/*
 * Cow target for the beam minigame: worth 3 points against a human's 1, it walks with 0.01
 * acceleration and is pulled at 0.03 when beamed, slower than a human, and is drawn at 0.8 scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GarroZa;

namespace BRARATIA
{
    public class BeamCow : BeamTarget
    {
        public BeamCow(Model[] Models, Texture[] textures, string[] effects) : base(Models, textures, effects)
        {
            m_points = 3;
            m_walkingSpeed = 0.01f;
            m_beamSpeed = 0.03f;

            Scale = Matrix.CreateScale(0.8f);
        }


        //Animations performed in sub-classes
        public override Handle BeamedAnimation
        {
            get
            {
                // The handle is looked up by name on each access.
                return Handle.GetHandle("beamed");
            }
        }
        
        public override Handle WalkAnimation
        {
            get
            {
                return Handle.GetHandle("walk");
            }
        }
    }
}
