/*
 * States for TrafficVehicle. Init does nothing. Driving moves at constant speed toward End and
 * deactivates the vehicle once it passes End. Flying turns on gravity, spins the vehicle about Z
 * and switches to Sliding when Y reaches 0. Sliding sets the vehicle on the ground with friction
 * and fades it out over DEATH_TIME, then deactivates both the vehicle and its smoke.
 */
using Microsoft.Xna.Framework;
using GarroZa;
using Microsoft.Xna.Framework.Graphics;

namespace BRARATIA
{
    public class TrafficVehicleInitState : State<TrafficVehicle>
    {
        public override void Update(TrafficVehicle owner, float elapsedTime)
        {}
    }

    public class TrafficVehicleDrivingState : State<TrafficVehicle>
    {
        public override void Enter(TrafficVehicle owner)
        {
            // Sign of End picks the heading: End 50 drives +X at 0.1, End -20 drives -X. End 0
            // counts as positive.
            if (owner.End >= 0)
                owner.Velocity = new Vector3(TrafficVehicle.VEHICLE_SPEED, 0, 0);
            else
                owner.Velocity = new Vector3(-TrafficVehicle.VEHICLE_SPEED, 0, 0);
        }

        public override void Update(TrafficVehicle owner, float elapsedTime)
        {
            // Collision is turned on every frame rather than once on Enter.
            owner.EnableCollision = true;
            // With End 50, X 50.1 ends the drive. With End -20, X -20.1 does.
            if ((owner.End >= 0.0f && owner.Position.X > owner.End) || (owner.End < 0 && owner.Position.X < owner.End))
            {
                owner.EnableCollision = false;
                owner.Active = false;
            }
        }
    }

    public class TrafficVehicleFlyingState : State<TrafficVehicle>
    {
        protected float m_spinSpeed = 0.3f;
        protected float m_angle;
        public override void Enter(TrafficVehicle owner)
        {
            owner.EnableGravity = true;
            owner.EnableCollision = false;
            owner.CalculateOrientation = false;
            owner.Smoke.Visible = true;
        }
        public override void Update(TrafficVehicle owner, float elapsedTime)
        {
            // The angle grows by 0.3 per unit of elapsed time and is wrapped into the range of -π
            // to π.
            m_angle = MathHelper.WrapAngle(m_angle + m_spinSpeed * elapsedTime);
            owner.Direction = owner.Velocity;
            owner.Orientation = Matrix.CreateRotationZ(m_angle);
            // Landing is detected as Y at or below 0.
            if (owner.Position.Y <= 0)
                owner.FSM.ChangeState(new TrafficVehicleSlidingState());
        }

        public override void Exit(TrafficVehicle owner)
        {
            // Gravity is cleared on leaving, so sliding stays level.
            owner.EnableGravity = false;
        }
    }

    public class TrafficVehicleSlidingState : State<TrafficVehicle>
    {
        protected const float DEATH_TIME = 30.0f;

        /// <summary>
        /// A fresh state instance is created on each transition, so the timer starts from zero
        /// every time.
        /// </summary>
        protected Timer m_deathTimer = new Timer(DEATH_TIME);
        public override void Enter(TrafficVehicle owner)
        {
            owner.Position = new Vector3(owner.Position.X, owner.TransformedBoundingBox.Max.Y, owner.Position.Z);
            // Only vertical speed is removed. The horizontal slide decays through friction.
            owner.Velocity = new Vector3(owner.Velocity.X, 0, owner.Velocity.Z);
            owner.Friction = 0.985f;
            Root.Instance.SoundManager.PlaySound(TrafficVehicle.CRASH_SOUND);
        }

        public override void Update(TrafficVehicle owner, float elapsedTime)
        {
            if (m_deathTimer.Update(elapsedTime))
            {
                owner.Active = false;
                owner.Smoke.Active = false;
            }
            // The alpha falls as NormalizedTime rises and reaches 0 when NormalizedTime reaches 1.
            owner.Alpha = 1.0f - m_deathTimer.NormalizedTime;
        }
    }


}
