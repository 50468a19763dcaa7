using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GarroZa;

namespace BRARATIA
{
    ////////////////////////////////////
    //  TrafficAlien
    //  Alien for Traffic Frenzy minigame
    ////////////////////////////////////
    public class TrafficAlien : Alien
    {
        //Length of the "bar" used to get the alien around. Important for finding out where vehicles will end up.
        public const float BAR_LENGTH = 20f;

        public const float SWING_DAMAGE = 2f;

        //How fast the alien will go around the track
        public const float TURN_SPEED = 0.3f;
        /// <summary>
        /// Units per simulation step along Direction: Move scales it by elapsedTime, which
        /// Application measures in simulation steps.
        /// </summary>
        public const float RUN_SPEED = 0.6f;

        /// <summary>
        /// IsTurning sets the AI timer length to AI_DELAY plus an offset of Random.Next(0, 8) - 4;
        /// for example, a draw of 2 gives 5 - 2 = 3.
        /// </summary>
        public const float AI_DELAY = 5f;
        public const float AI_DELAY_VARIANCE = 4f;
        
        //Animation handles
        protected Handle m_runAnimHandle = Handle.GetHandle("run");
        public Handle RunAnimHandle { get { return m_runAnimHandle; } }

        protected Handle m_throwAnimHandle = Handle.GetHandle("throw");
        public Handle ThrowAnimHandle { get { return m_throwAnimHandle; } }
        
        protected Handle m_idleAnimHandle = Handle.GetHandle("idle");
        public Handle IdleAnimHandle { get { return m_idleAnimHandle; } }

        protected Handle m_victoryAnimHandle = Handle.GetHandle("dice_victory");
        public Handle VictoryAnimHandle { get { return m_victoryAnimHandle; } }

        protected Handle m_defeatAnimHandle = Handle.GetHandle("defeat");
        public Handle DefeatAnimHandle { get { return m_defeatAnimHandle; } }
        
        //Alien state machine
        protected StateMachine<TrafficAlien> m_FSM;

        /// <summary>
        /// Created in the constructor and starts in TrafficAlienIdleState.
        /// </summary>
        public StateMachine<TrafficAlien> FSM
        {
            get { return m_FSM; }
        }

        //True if the alien should be moving clockwise
        protected bool m_clockwise = true;

        public bool Clockwise
        {
            get { return m_clockwise; }
            set { m_clockwise = value; }
        }

        //Flag set to disable collision when a vehicle is being thrown
        protected bool m_canThrow = true;
        
        public bool CanThrow
        {
            get { return m_canThrow; }
            set { m_canThrow = value; }
        }

        //Angle we're at in the world
        protected float m_angle;

        public float Angle
        {
            get { return m_angle; }
            set { m_angle = value; }
        }

        //AI Delay Timer. Allows the AI to delay it's action by it's timer length, and then action
        //repeatedly after that.
        protected Timer m_aiDelayTimer;

        public Timer AIDelayTimer
        {
            get { return m_aiDelayTimer; }
        }

        //Target that the AI should seek when timer elapsed
        protected TrafficVehicle m_aiSeekTarget;

        public TrafficVehicle AISeekTarget
        {
            get { return m_aiSeekTarget; }
            set { m_aiSeekTarget = value; }
        }

        //Reference to the mini game
        protected TrafficMiniGame m_miniGame;

        public TrafficMiniGame MiniGame
        {
            get { return m_miniGame; }
            set { m_miniGame = value; }
        }

        public TrafficAlien(Model[] Models, Texture[] textures, string[] effects) : base(Models, textures, effects)
        {
            // No global state and no third argument are given, so only the current state's logic
            // runs.
            m_FSM = new StateMachine<TrafficAlien>(this, new TrafficAlienIdleState(), null, null);
            // With gravity off, Collision's last pass is skipped for this alien, so no gravity
            // step is ever added to its velocity.
            EnableGravity = false;
        }

        //Used to indicate this Alien will be inserted into a minigame
        public override void InitResources()
        {
            //Create Timers
            m_aiDelayTimer = new Timer(AI_DELAY);
            // Non-repeating; IsTurning restarts it with a new length and zero elapsed time each
            // time the AI steers.
            m_aiDelayTimer.Repeating = false;
        }

        public override void Update(float elapsedTime)
        {
            m_FSM.Update(elapsedTime);
            base.Update(elapsedTime);
        }

        //Run the alien around the track
        public void Move(float elapsedTime)
        {
            //Have to multiply elapsedTime because framerate affects the alien's speed
            float turnAmount = (Clockwise ? TURN_SPEED * elapsedTime : -TURN_SPEED * elapsedTime);
            // WrapAngle keeps the angle in [-π, π]. At elapsedTime 1, the angle changes by 0.3 rad
            // per step, so a full lap takes about 2π / 0.3 ≈ 21 steps.
            m_angle = MathHelper.WrapAngle(m_angle + turnAmount);
            // An angle of 0 faces Vector3.Backward; the angle rotates that about Y.
            Direction = Vector3.Transform(Vector3.Backward, Matrix.CreateRotationY(m_angle));
            Velocity = Direction * RUN_SPEED * elapsedTime;
            // Clips Velocity (and Acceleration) per axis against the arena bounds before anything
            // applies it.
            DoQuickWorldCollision();
        }

        //Returns true if the alien is suppose to go clockwise
        public bool IsTurning()
        {
            // Stays false for AI aliens with no MiniGame, while no target exists, and on the call
            // that picks a target.
            bool ret = false;
            if (AI)
            {
                // Picking a target and steering happen on separate calls: the call that picks one
                // returns false, and steering begins on the next call.
                if (MiniGame != null)
                {
                    //Seek a target to follow if there's not one or the target turned off collision
                    if (AISeekTarget == null || !AISeekTarget.EnableCollision)
                    {
                        //Find the nearest visible target
                        TrafficVehicle nearest = null;
                        // If no vehicle has collision enabled, nearest stays null and the search
                        // runs again on the next call.
                        float nearestSQ = float.MaxValue;
                        foreach (TrafficVehicle v in MiniGame.Vehicles)
                        {
                            float curSQ = Vector3.DistanceSquared(v.Position, Position);
                            // Only vehicles with collision enabled can become targets, and the
                            // same rule drops the current target.
                            if (curSQ < nearestSQ && v.EnableCollision)
                            {
                                nearest = v;
                                nearestSQ = curSQ;
                            }
                        }
                        AISeekTarget = nearest;
                    }
                    //Otherwise, implement AI action
                    else
                    {
                        // The delay timer is restarted here on every steering call; this method
                        // does not read it.
                        float nextTime = GarroZa.Root.Instance.Random.Next(0, 8) - 4;
                        AIDelayTimer.TimerLength = AI_DELAY + nextTime;
                        AIDelayTimer.ElapsedTime = 0f;
                        
                        //Eval both directions - which one is closer?
                        float leftAng = MathHelper.WrapAngle(m_angle + TURN_SPEED);
                        // Each candidate is probed one step ahead, as if elapsedTime were 1.
                        float rightAng = MathHelper.WrapAngle(m_angle - TURN_SPEED);
                        
                        Vector3 dirLeft = Vector3.Transform(Vector3.Backward, Matrix.CreateRotationY(leftAng));
                        Vector3 dirRight = Vector3.Transform(Vector3.Backward, Matrix.CreateRotationY(rightAng));
                        
                        Vector3 endLeft = Position + (dirLeft * RUN_SPEED);
                        Vector3 endRight = Position + (dirRight * RUN_SPEED);

                        //Go the way the AI thinks is best!
                        ret = Vector3.DistanceSquared(endLeft, AISeekTarget.Position) > Vector3.DistanceSquared(endRight, AISeekTarget.Position);
                    }
                }
            }
            else
            {
                InputManager input = GarroZa.Root.Instance.InputManager;
                // Only the Hold state counts, so a human alien turns only while the action is
                // held. A null InputManager gives false.
                if (input != null && input.GetActionState(ActionHandle) == InputManager.ActionState.Hold)
                {
                    ret = true;
                }
            }

            return ret;
        }

        public override void OnCollide(Entity collidedEnt)
        {
            //Check against the vehicle - if yes, become the throw state
            if (collidedEnt is TrafficVehicle && CanThrow)
            {
                // Only counts while CanThrow is set; each accepted contact adds one point and
                // throws the vehicle along the alien's facing.
                FSM.ChangeState(new TrafficAlienThrowingState());
                TrafficVehicle veh = (collidedEnt as TrafficVehicle);
                veh.Throw(Direction);
                Score += 1;
            }
        }

        //Check quickly against the world. True if hit something
        public bool DoQuickWorldCollision()
        {
            //Check X and Z coordinates
            bool ret = false;
            // The limits are half of TrafficMiniGame's LEVEL_WIDTH (21) and LEVEL_HEIGHT (14).
            float xLimit = 10.5f;
            float zLimit = 7f;


            // Tests where the alien would be after the next step, not where it is now.
            Vector3 checkPos = Position + Velocity + Acceleration;

            Vector3 acc = Acceleration;
            Vector3 vel = Velocity;

            // Each axis is zeroed on its own, so hitting one wall still lets the alien slide along
            // the other axis.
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
            Acceleration = acc;
            Velocity = vel;
            // True if either axis was clipped; Move ignores the result.
            return ret;
        }
    }
}
