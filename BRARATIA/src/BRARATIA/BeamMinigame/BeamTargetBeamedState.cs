/*
 * Pulls a target toward the alien that beamed it. Enter marks it unbeamable and loops the beamed
 * animation and a beam sound, with a one-off cow sound for cows; Update steers it toward the
 * alien, and Exit stops the loop.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using GarroZa;

namespace BRARATIA
{
    public class BeamTargetBeamedState : State<BeamTarget>
    {
        protected const string BEAM_SOUND = "beam";
        protected const string COW_SOUND = "cow";

        protected BeamAlien m_alien;
        public BeamAlien Alien
        {
            get { return m_alien; }
            set { m_alien = value; }
        }

        protected Cue m_beamSound;

        public override void Enter(BeamTarget owner)
        {
            owner.Beamable = false;
            owner.SetAnimation(owner.BeamedAnimation.Name, true);
            m_beamSound = Root.Instance.SoundManager.PlayLoop(BEAM_SOUND);

            if (owner is BeamCow)
            {
                Root.Instance.SoundManager.PlaySound(COW_SOUND);
            }
        }

        public override void Update(BeamTarget owner, float elapsedTime)
        {
            if (Alien != null)
            {
                // Velocity is rebuilt each frame as a unit vector toward the alien times
                // BeamSpeed, 0.06 for a human, so the pull speed stays constant.
                owner.Velocity = Vector3.Normalize(Alien.Position - owner.Position) * owner.BeamSpeed;
                owner.Direction = Vector3.Right;
            }
        }

        public override void Exit(BeamTarget owner)
        {
            if (m_beamSound != null)
            {
                Root.Instance.SoundManager.StopLoop(m_beamSound);
            }
        }
    }
}
