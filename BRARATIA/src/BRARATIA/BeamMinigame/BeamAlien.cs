/*
 * Runs a ship in the beam mini game whose heading sweeps a full turn over a repeating rotation
 * timer. Holding the action button, or for AI facing its chosen target, pauses the sweep and
 * thrusts along the current heading. Per-frame work happens in the ship's state machine. The
 * gameplay state advances the timer, asks IsMoving, moves or stops, scores or drops the beamed
 * target, then keeps the ship inside the play area. The ship creates its own Beam, which follows
 * it and sets Target on contact. The idle, victory and defeat states do nothing each frame.
 */
using System;
using GarroZa;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Common;

namespace BRARATIA
{
    public class BeamAlien : Alien
    {
        /// <summary>
        /// Time for one full turn: the heading angle is 2π × RotationTimer.NormalizedTime, so at
        /// elapsed 5 of 20 the ship faces a quarter turn from Vector3.Forward.
        /// </summary>
        protected const float ROTATION_LENGTH = 20.0f;
        protected const float SHIP_ACCELERATION = 0.1f;
        protected const float AI_DELAY = 20.0f;
        protected const float AI_DELAY_VARIANCE = 10.0f;
        /// <summary>
        /// The AI thrusts only when the cosine between its heading and the direction to its seek
        /// target is above 0.9, about 26 degrees off. It must also be more than 0.05 units away.
        /// </summary>
        protected const float AI_DOT_EPSILON = 0.9f;
        protected const float AI_DIST_EPSILON = 0.05f;

        protected Timer m_rotationTimer;
        public Timer RotationTimer
        {
            get { return m_rotationTimer; }
        }

        protected StateMachine<BeamAlien> m_FSM;
        public StateMachine<BeamAlien> FSM
        {
            get { return m_FSM; }
        }

        /// <summary>
        /// The gameplay state clears this while the ship thrusts and sets it while the ship is
        /// still. Beam.OnCollide reads it before claiming a target.
        /// </summary>
        protected bool m_canFire = true;
        public bool CanFire
        {
            get { return m_canFire; }
            set { m_canFire = value; }
        }

        protected BeamTarget m_target;
        public BeamTarget Target
        {
            get { return m_target; }
            set { m_target = value; }
        }

        protected Beam m_beam;

        protected BeamTarget m_AISeekTarget;
        public BeamTarget AISeekTarget
        {
            get { return m_AISeekTarget; }
            set { m_AISeekTarget = value; }
        }
        protected Timer m_AIDelayTimer;
        public Timer AIDelayTimer
        {
            get { return m_AIDelayTimer; }
            set { m_AIDelayTimer = value; }
        }
        protected BeamMiniGame m_miniGame;
        public BeamMiniGame MiniGame
        {
            get { return m_miniGame; }
            set { m_miniGame = value; }
        }

        public BeamAlien(Model[] Models, Texture[] textures, string[] effects)
            : base(Models, textures, effects)
        {
            EnableGravity = false;
            Friction = 0.98f;

            m_FSM = new StateMachine<BeamAlien>(this, null, null, null);

            m_rotationTimer = new Timer(ROTATION_LENGTH);
            m_rotationTimer.Repeating = true;

            m_AIDelayTimer = new Timer(AI_DELAY);
            m_AIDelayTimer.Repeating = false;

            m_beam = (Beam)Root.Instance.EntityManager.CreateEntity("beam");
            m_beam.Alien = this;

            // Shrinks the collision sphere to 75% of the model's; a radius of 2 becomes 1.5.
            CollisionSphere bSphere = BoundingSphere;
            bSphere.Radius *= 0.75f;
            BoundingSphere = bSphere;
        }

        public override void Update(float elapsedTime)
        {
            // The state runs before base.Update, so the acceleration it sets or clears is already
            // in place when the base update runs.
            m_FSM.Update(elapsedTime);
            base.Update(elapsedTime);
        }

        public override void InitResources()
        {
        }

        /// <summary>
        /// Returns whether the ship should thrust this frame, and for AI may change AISeekTarget on
        /// the way. With no live seek target, it picks the nearest beamable target by squared
        /// distance and returns false for that frame. It also lets go of a seek target that has
        /// become unbeamable and is not its own Target. Otherwise it moves only when aligned, not
        /// yet on top of the target, and not already beaming. Human ships move while their action
        /// is in the Hold state.
        /// </summary>
        public bool IsMoving()
        {
            bool bMoving = false;

            if (AI)
            {
                if (AISeekTarget == null || !AISeekTarget.Active)
                {
                    if (MiniGame != null)
                    {
                        BeamTarget nearest = null;
                        float dist = float.MaxValue;
                        foreach (BeamTarget target in MiniGame.Targets)
                        {
                            float d = Vector3.DistanceSquared(target.Position, Position);
                            // If no target is beamable, nearest stays null, and the search repeats
                            // on the next call.
                            if (d < dist && target.Beamable)
                            {
                                nearest = target;
                                dist = d;
                            }
                        }
                        AISeekTarget = nearest;
                    }
                }
                else if (!AISeekTarget.Beamable && Target != AISeekTarget)
                {
                    AISeekTarget = null;
                }
                else
                {
                    // Both points are flattened to y = 0, so the ship's altitude does not affect
                    // the alignment or the distance.
                    Vector3 targetPos = new Vector3(AISeekTarget.Position.X, 0, AISeekTarget.Position.Z);
                    Vector3 shipPos = new Vector3(Position.X, 0, Position.Z);
                    Vector3 shipForward = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.TwoPi * RotationTimer.NormalizedTime));
                    Vector3 toTarget = Vector3.Normalize(targetPos - shipPos);

                    float dist = Vector3.Distance(targetPos, shipPos);

                    // check for alignment
                    bMoving = Vector3.Dot(shipForward, toTarget) > AI_DOT_EPSILON && dist > AI_DIST_EPSILON && Target == null;
                }
            }
            else
            {
                InputManager im = Root.Instance.InputManager;
                if (im != null)
                {
                    bMoving = im.GetActionState(ActionHandle) == InputManager.ActionState.Hold;
                }
            }
            return bMoving;
        }

        public void Move()
        {
            // Thrust of 0.1 along the heading the rotation timer currently gives. The gameplay
            // state pauses the timer before calling this, so the heading stays fixed while the
            // ship thrusts.
            Vector3 forward = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.TwoPi * RotationTimer.NormalizedTime));
            Acceleration = Vector3.Normalize(forward) * SHIP_ACCELERATION;
        }

        public void DoQuickWorldCollision()
        {
            float xBound = 10.0f;
            float zBound = 7.5f;
            // Predicts the next position as Position + Velocity + Acceleration and tests it
            // against a ±10 by ±7.5 box.
            Vector3 newPos = Position + Velocity + Acceleration;
            Vector3 newAccel = Acceleration;
            Vector3 newVelo = Velocity;
            if (newPos.X > xBound || newPos.X < -xBound)
            {
                newAccel.X = 0.0f;
                newVelo.X = 0.0f;
                // Adding half a timer length turns the heading 180 degrees. For example, elapsed 5
                // of 20 becomes 15, so a heading of 90° becomes 270°. The timer is also unpaused
                // so the ship resumes turning. When both axes would leave the box, only X is
                // handled this frame.
                RotationTimer.ElapsedTime = (RotationTimer.ElapsedTime + RotationTimer.TimerLength / 2.0f) % RotationTimer.TimerLength;
                RotationTimer.Paused = false;
            }
            else if (newPos.Z > zBound || newPos.Z < -zBound)
            {
                newAccel.Z = 0.0f;
                newVelo.Z = 0.0f;
                RotationTimer.ElapsedTime = (RotationTimer.ElapsedTime + RotationTimer.TimerLength / 2.0f) % RotationTimer.TimerLength;
                RotationTimer.Paused = false;
            }
            Acceleration = newAccel;
            Velocity = newVelo;
            // Direction always follows the rotation timer, whether or not a wall was hit.
            Direction = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(MathHelper.TwoPi * RotationTimer.NormalizedTime));
        }

        public override void OnCollide(Entity collidedEnt)
        {
            if (collidedEnt is BeamAlien)
            {
                // The other ship is pushed by our velocity, while this ship steps back to its
                // previous position and bounces. Any held target is dropped, so a collision breaks
                // a beam.
                collidedEnt.Velocity += Velocity;

                Position = OldPosition;
                Velocity = -Velocity;

                if (Target != null)
                {
                    Target.Drop();
                    // The field is set directly to null after Drop, and the property is bypassed.
                    m_target = null;
                }
            }
            base.OnCollide(collidedEnt);
        }
    }

    public class BeamAlienIdleState : State<BeamAlien>
    {
        public override void Update(BeamAlien owner, float elapsedTime)
        {
        }
    }

    public class BeamAlienVictoryState : State<BeamAlien>
    {
        public override void Update(BeamAlien owner, float elapsedTime)
        {
        }
    }

    public class BeamAlienDefeatState : State<BeamAlien>
    {
        public override void Update(BeamAlien owner, float elapsedTime)
        {
        }
    }

    public class BeamAlienGameplayState : State<BeamAlien>
    {
        public override void Update(BeamAlien owner, float elapsedTime)
        {
            owner.RotationTimer.Update(elapsedTime);
            if (owner.IsMoving())
            {
                owner.CanFire = false;
                owner.RotationTimer.Paused = true;
                owner.Move();
            }
            else
            {
                owner.CanFire = true;
                owner.Acceleration = Vector3.Zero;
                owner.RotationTimer.Paused = false;
            }

            // A target only scores once it has risen to BEAMED_UP_HEIGHT while the ship stays
            // still. Thrusting drops it, so the player must hold position the whole time.
            if (owner.Target != null)
            {
                if (owner.CanFire)
                {
                    if (owner.Target.Position.Y >= BeamMiniGame.BEAMED_UP_HEIGHT)
                    {
                        owner.Score += owner.Target.Points;
                        // The scored target is deactivated; BeamGameplayState removes inactive
                        // targets and spawns replacements.
                        owner.Target.FSM.RevertToPreviousState();
                        owner.Target.Active = false;
                        owner.Target = null;
                    }
                }
                else
                {
                    owner.Target.Drop();
                    owner.Target = null;
                }
            }

            // Runs last, so the box test uses the acceleration chosen earlier in this frame.
            owner.DoQuickWorldCollision();
        }

        public override void Exit(BeamAlien owner)
        {
            // Clears thrust on leaving gameplay; the victory and defeat states never touch
            // Acceleration, so without this the ship would keep accelerating.
            owner.Acceleration = Vector3.Zero;
        }
    }
}
