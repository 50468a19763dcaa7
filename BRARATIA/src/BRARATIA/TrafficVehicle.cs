/*
 * Drives a vehicle entity in a straight line along X, lets it be thrown into a spinning arc, and
 * fades it out after it lands. All behaviour is delegated to a state machine whose states are in
 * TrafficVehicleFSM. The constructor leaves the machine in an idle state and creates a smoke
 * emitter attached to the vehicle. Initialize must then be called to start driving, after End has
 * been set, because the driving state reads End when it is entered. Update runs the state first
 * and then the base update, and Render passes Alpha on so the landing fade shows.
 */
using System;
using Microsoft.Xna.Framework;
using GarroZa;
using Common;
using Microsoft.Xna.Framework.Graphics;



namespace BRARATIA
{
    public class TrafficVehicle : BRARATIAEntity
    {
        protected float m_alpha = 1.0f;
        public const float VEHICLE_SPEED = 0.1f;
        protected StateMachine<TrafficVehicle> m_FSM;
        public StateMachine<TrafficVehicle> FSM { get { return m_FSM; } }

        /// <summary>
        /// The X coordinate where driving stops. Its sign also sets the driving direction.
        /// </summary>
        protected float m_end;
        public float End
        {
            get { return m_end; }
            set { m_end = value; }
        }


        public float Alpha
        {
            get { return m_alpha; }
            set { m_alpha = value; }
        }

        public const string THROW_SOUND = "swoosh";
        public const string CRASH_SOUND = "crash";

        protected ParticleEmitter m_smoke;
        public ParticleEmitter Smoke
        {
            get { return m_smoke; }
        }

        /// <summary>
        /// Gravity and collision start off, so an uninitialized vehicle neither falls nor collides.
        /// </summary>
        public TrafficVehicle(Model[] Models, Texture[] textures, string[] effects) : base(Models, textures, effects)
        {
            EnableGravity = false;
            EnableCollision = false;
            m_FSM = new StateMachine<TrafficVehicle>(this, new TrafficVehicleInitState(), null, null);
            m_smoke = (ParticleEmitter)Root.Instance.EntityManager.CreateEntity("smoke");
            m_smoke.AttachTarget = this;
        }
        /// <summary>
        /// Shrinks the collision sphere by 20%, for example radius 10 becomes 8.
        /// </summary>
        public void Initialize()
        {
            FSM.ChangeState(new TrafficVehicleDrivingState());
            CollisionSphere s = BoundingSphere;
            s.Radius *= 0.8f;
            BoundingSphere = s;
        }

        public override void Update(float elapsedTime)
        {
            FSM.Update(elapsedTime);
            // Keeps facing in line with motion after the state has changed the velocity.
            Direction = Vector3.Normalize(Velocity);
            base.Update(elapsedTime);
        }

        public void Throw(Vector3 direction)
        {
            Root.Instance.SoundManager.PlaySound(THROW_SOUND);
            // A horizontal push plus three times as much lift. For example, direction (2,0,0)
            // gives (0.1,0.3,0).
            Velocity = Vector3.Normalize(direction) * VEHICLE_SPEED + Vector3.Up * VEHICLE_SPEED * 3.0f;
            // Moves the vehicle one step immediately, before the flying state takes over.
            Position += Velocity;
            FSM.ChangeState(new TrafficVehicleFlyingState());
        }

        public override RenderEntry Render(float elapsedTime)
        {
            RenderEntry re = base.Render(elapsedTime);
            // Overrides the base entry's alpha with the vehicle's own fade value.
            re.Alpha = Alpha;
            return re;
        }

    }
}
