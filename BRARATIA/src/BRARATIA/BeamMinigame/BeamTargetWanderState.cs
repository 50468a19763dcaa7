/*
 * Wandering for beamable targets: each frame the target faces its velocity, and a boundary check
 * stops motion that would leave the field. A new random heading is chosen when the change timer
 * fires or a boundary was hit, and is applied as acceleration scaled by WalkingSpeed.
 */
using System;

using Microsoft.Xna.Framework;

using GarroZa;

namespace BRARATIA
{
    public class BeamTargetWanderState : State<BeamTarget>
    {
        protected const float CHANGE_DIRECTION_TIME = 30f;
        protected const float CHANGE_DIRECTION_VARIANCE = 20f;

        protected Timer m_changeDirTimer;

        public override void Enter(BeamTarget owner)
        {
            owner.Beamable = true;
            owner.SetAnimation(owner.WalkAnimation.Name, true);
            SetNewDirectionAndTimer(owner, false);
        }


        public override void Update(BeamTarget owner, float elapsedTime)
        {
            owner.Direction = owner.Velocity;
            // The boundary check runs before the timer, so a wall hit forces a new heading in the
            // same frame.
            bool collided = DoQuickWorldCollision(owner);
            
            //
            // Check if it's time to change directions - elapsedTime, or we've collided
            //
            if (m_changeDirTimer.Update(elapsedTime) || collided)
            {
                SetNewDirectionAndTimer(owner, collided);
            }
        }

        protected void SetNewDirectionAndTimer(BeamTarget target, bool collided)
        {
            //
            // Set a new skewed timer
            //
            float variance = Root.Instance.Random.Next(-(int)CHANGE_DIRECTION_VARIANCE, (int)CHANGE_DIRECTION_VARIANCE);
            // variance spans -20 to 19, so each timer lasts between 10 and 49 time units.
            m_changeDirTimer = new Timer(CHANGE_DIRECTION_TIME + variance);

            //
            // New direction: always if we've collided with a world wall,
            // and possibly even if we haven't collided (new random dir)
            //
            int dir = Root.Instance.Random.Next(0, 359);
            // dir spans 0 to 358 degrees; rotating Right by 90 degrees about Y gives (0, 0, -1),
            // so a cow would get acceleration (0, 0, -0.01).
            Vector3 newVel = Vector3.Transform(Vector3.Right, Matrix.CreateRotationY(MathHelper.ToRadians(dir)));
            target.Acceleration = newVel * target.WalkingSpeed;
        }

        protected bool DoQuickWorldCollision(BeamTarget target)
        {
            float xLimit = 10f;
            float zLimit = 7.5f;

            // Predicts the next position; with x at 9.95, velocity 0.05 and acceleration 0.01, the
            // check sees 10.01 and stops X motion.
            Vector3 checkPos = target.Position + target.Velocity + target.Acceleration;

            Vector3 acc = target.Acceleration;
            Vector3 vel = target.Velocity;

            bool ret = false;

            // Only the axis that crosses a limit is zeroed, so a target at a side wall can still
            // move along it.
            if (checkPos.X > xLimit || checkPos.X < -xLimit)
            {
                acc.X = 0f;
                vel.X = 0f;
                ret = true;
            }

            if (checkPos.Z > zLimit || checkPos.Z < -zLimit)
            {
                acc.Z = 0f;
                vel.Z = 0f;
                ret = true;
            }

            target.Acceleration = acc;
            target.Velocity = vel;

            return ret;
        }
    }
}
