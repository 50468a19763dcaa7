/*
 * Human target for the beam minigame: worth 1 point, it walks at 0.04 and is pulled at 0.06,
 * faster than a cow. It plays its run animation while wandering.
 */
using Microsoft.Xna.Framework.Graphics;

using GarroZa;

namespace BRARATIA
{
    public class BeamHuman : BeamTarget
    {
        public BeamHuman(Model[] Models, Texture[] textures, string[] effects) : base(Models, textures, effects)
        {
            m_points = 1;
            m_walkingSpeed = 0.04f;
            m_beamSpeed = 0.06f;
        }


        //Animations performed in sub-classes
        public override Handle BeamedAnimation
        {
            get
            {
                return Handle.GetHandle("beamed");
            }
        }
        
        public override Handle WalkAnimation
        {
            get
            {
                return Handle.GetHandle("run");
            }
        }
    }
}
