/*
 * Drives an alien's swing cycle during play. Each cycle plays a windup, then possibly a held idle
 * pose, then a swing, and the cycles alternate arms. Damage to the alien's human is dealt at the
 * moment a swing starts. m_swinging splits each frame between waiting for a swing to be triggered
 * and waiting for the swing animation to end. m_rightArmSwing picks the arm and flips after every
 * completed swing.
 */
using Microsoft.Xna.Framework;

using GarroZa;

namespace BRARATIA
{
    public class DiceAlienGameplayState : State<DiceAlien>
    {
        protected bool m_swinging = false; 
        protected bool m_rightArmSwing = true; 

        public override void Enter(DiceAlien owner)
        {
            //start off with a windup animation
            Handle windup = m_rightArmSwing ? owner.RightArmWindupAnimHandle : owner.LeftArmWindupAnimHandle;
            owner.SetAnimation(windup.Name, false);
        }

        public override void Update(DiceAlien owner, float elapsedTime)
        {
            // Keeps the power sprite 1.4 above the alien, shifted 0.1 toward the side of the
            // current arm.
            owner.PowerSprite.Position = owner.Position + new Vector3(m_rightArmSwing ? 0.1f : -0.1f, 1.4f, 0.0f);

            owner.AIDelayTimer.Update(elapsedTime);

            if (!m_swinging)
            {
                if (owner.IsSwinging())
                {
                    if (owner.CurrentAnimation == owner.LeftArmWindupAnimHandle.Name ||
                        owner.CurrentAnimation == owner.RightArmWindupAnimHandle.Name)
                    {
                        // Damage grows with windup progress: triggering at 0.6 of the windup gives
                        // 10 * 0.6 = 6. From the held idle pose the scale is fixed at 0.95.
                        owner.DamageScale = owner.GetCurrentAnimationTimeNormalized();
                    }
                    else
                    {
                        owner.DamageScale = 0.95f; 
                    }

                    if (owner.Human != null)
                    {
                        owner.Human.Health -= owner.GetScaledDamage(owner.GetCurrentAnimationTimeNormalized());
                    }

                    Handle swing = m_rightArmSwing ? owner.RightArmSwingAnimHandle : owner.LeftArmSwingAnimHandle;
                    owner.SetAnimation(swing.Name, false);
                    m_swinging = true;
                    owner.CanSwing = false;
                    owner.Human.Hit();
                    Root.Instance.SoundManager.PlaySound(DiceAlien.SWING_SOUND);
                    owner.PowerSprite.Visible = false;
                }
                else if (owner.CurrentAnimation == owner.LeftArmWindupAnimHandle.Name ||
                         owner.CurrentAnimation == owner.RightArmWindupAnimHandle.Name)
                {
                    // A finished windup with no swing switches to the looping held pose for the
                    // same arm; from 0.8 of the windup the power sprite is reset and shown once.
                    if (owner.GetCurrentAnimationTimeNormalized() >= 1.0f)
                    {
                        Handle idle = m_rightArmSwing ? owner.RightArmSwingIdleAnimHandle : owner.LeftArmSwingIdleAnimHandle;
                        owner.SetAnimation(idle.Name, true);
                    }
                    else if(owner.GetCurrentAnimationTimeNormalized() >= 0.8f && !owner.PowerSprite.Visible)
                    {
                        owner.PowerSprite.Reset(); 
                        owner.PowerSprite.CurrentAnimation = "power";
                        owner.PowerSprite.Visible = true;
                    }
                }
               
                // CanSwing is set again only once the action stops reporting a tap (AI is always
                // re-armed), so a single tap cannot start a second swing.
                if (owner.AI || Root.Instance.InputManager.GetActionState(owner.ActionHandle) != InputManager.ActionState.Tap)
                {
                    owner.CanSwing = true;
                }
            }
            else
            {
                if (owner.GetCurrentAnimationTimeNormalized() >= 1.0f)
                {
                    // Once the swing animation ends, the arm flips and a new windup starts on the
                    // other side.
                    m_rightArmSwing = !m_rightArmSwing;

                    Handle windup = m_rightArmSwing ? owner.RightArmWindupAnimHandle : owner.LeftArmWindupAnimHandle; 
                    owner.SetAnimation(windup.Name, false);

                    m_swinging = false; 
                }
            }
        }
    }
}
