/*
 * Base game object that keeps position, motion, orientation and collision settings, and advances
 * them once per tick in Update. Update first rebuilds Orientation from Direction, then either
 * copies the position of an attach target or applies acceleration, friction, a speed cap and
 * gravity. Last, it refreshes the world-space bounding sphere and box from Position, Scale and
 * Orientation. The many flags (collision groups, MoveOnCollision, slide and so on) are only stored
 * here; apart from EnableCollision and MoveOnCollision gating movement, other code reads them.
 * Subclasses override the virtual On* hooks and GetName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Common;
using Microsoft.Xna.Framework;
using BoundingBox = Common.BoundingBox;

namespace GarroZa
{
    public class Entity
    {
        protected static int m_CurrentID = 0;
        /// <summary>
        /// Each new Entity takes the next value of a shared static counter, so IDs run 0, 1, 2 in
        /// creation order and are never reused within a run.
        /// </summary>
        protected int m_ID = Entity.m_CurrentID++;
        public int ID
        {
            get { return m_ID; }
        }

        protected Vector3 m_position = Vector3.Zero;
        public Vector3 Position
        {
            get { return m_position; }
            set { m_position = value; }
        }

        protected Vector3 m_direction = Vector3.Forward;
        public Vector3 Direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }

        protected Vector3 m_acceleration = Vector3.Zero;
        public Vector3 Acceleration
        {
            get { return m_acceleration; }
            set { m_acceleration = value; }
        }

        /// <summary>
        /// The movement speed.
        /// </summary>
        protected Vector3 m_velocity = Vector3.Zero;
        public Vector3 Velocity
        {
            get { return m_velocity; }
            set { m_velocity = value; }
        }

        /// <summary>
        /// A negative value disables the speed cap in Update; any value of 0 or more clamps the
        /// velocity length.
        /// </summary>
        protected float m_maxSpeed = -1;
        public float MaxSpeed
        {
            get { return m_maxSpeed; }
            set { m_maxSpeed = value; }
        }

        /// <summary>
        /// Multiplied into Velocity every tick, so 1.0 keeps speed and, for example, 0.9 removes a
        /// tenth of it per Update.
        /// </summary>
        protected float m_friction = 1.0f;
        public float Friction
        {
            get { return m_friction; }
            set { m_friction = value; }
        }

        /// <summary>
        /// Untransformed local sphere; Update derives TransformedBoundingSphere from it each tick.
        /// </summary>
        protected CollisionSphere m_boundingSphere = new CollisionSphere(new Vector3(0.0f, 0.0f, 0.0f), 0.5f);
        public CollisionSphere BoundingSphere
        {
            get { return m_boundingSphere; }
            set { m_boundingSphere = value; }
        }

        protected BoundingBox m_boundBox = new BoundingBox();
        public BoundingBox BoundingBox
        {
            get { return m_boundBox; }
            set { m_boundBox = value; }
        }

        /// <summary>
        /// World-space copy rewritten by Update, so values set from outside last only until the
        /// next tick.
        /// </summary>
        protected CollisionSphere m_boundingSphereTrans = new CollisionSphere(new Vector3(0.0f, 0.0f, 0.0f), 0.5f);
        public CollisionSphere TransformedBoundingSphere
        {
            get { return m_boundingSphereTrans; }
            set { m_boundingSphereTrans = value; }
        }

        protected BoundingBox m_boundBoxTrans = new BoundingBox();
        public BoundingBox TransformedBoundingBox
        {
            get { return m_boundBoxTrans; }
            set { m_boundBoxTrans = value; }
        }

        protected List<int> m_testCollisionGroups = new List<int>();
        protected bool m_enableCollision = true;
        protected bool m_enableGravity = true;
        protected int m_collisionGroup = 0;
        protected bool m_collideWithWorld = true;
        protected bool m_collideWithOthers = true;
        /// <summary>
        /// Added to Velocity scaled by elapsedTime each tick while EnableGravity is on and the
        /// entity moves itself.
        /// </summary>
        protected Vector3 m_gravity = new Vector3(0.0f, -0.05f, 0.0f);
        protected bool m_moveOnCollision = false;
        protected bool m_moveOthersOnCollision = false;
        protected bool m_slideOnCollision = false;
        protected CollisionTest m_collisionTest = GarroZa.CollisionTest.Box;
        protected Vector3 m_oldPosition = Vector3.Zero;
        protected Vector3 m_lastKnownGoodPosition = Vector3.Zero;
        
        public bool EnableCollision
        {
            get { return m_enableCollision; }
            set { m_enableCollision = value; }
        }

        public int CollisionGroup
        {
            get { return m_collisionGroup; }
            set { m_collisionGroup = value; }
        }

        public bool EnableGravity
        {
            get { return m_enableGravity; }
            set { m_enableGravity = value; }
        }

        public Vector3 Gravity
        {
            get { return m_gravity; }
            set { m_gravity = value; }
        }

        public bool MoveOnCollision
        {
            get { return m_moveOnCollision; }
            set { m_moveOnCollision = value; }
        }

        public bool MoveOthersOnCollision
        {
            get { return m_moveOthersOnCollision; }
            set { m_moveOthersOnCollision = value; }
        }

        public bool CollideWithWorld
        {
            get { return m_collideWithWorld; }
            set { m_collideWithWorld = value; }
        }

        public bool CollideWithOthers
        {
            get { return m_collideWithOthers; }
            set { m_collideWithOthers = value; }
        }

        public bool SlideOnCollision
        {
            get { return m_slideOnCollision; }
            set { m_slideOnCollision = value; }
        }

        public List<int> TestCollisionGroups
        {
            get { return m_testCollisionGroups; }
            set { m_testCollisionGroups = value; }
        }

        public CollisionTest CollisionTest
        {
            get { return m_collisionTest; }
            set { m_collisionTest = value; }
        }

        public Vector3 OldPosition
        {
            get { return m_oldPosition; }
            set { m_oldPosition = value; }
        }

        public Vector3 LastKnownGoodPosition
        {
            get { return m_lastKnownGoodPosition; }
            set { m_lastKnownGoodPosition = value; }
        }

        protected bool m_active = true;
        public bool Active
        {
            get { return m_active; }
            set { m_active = value; }
        }

        protected bool m_freefalling = true;
        public bool FreeFalling
        {
            get { return m_freefalling; }
            set { m_freefalling = value; }
        }

        protected bool m_pausable = true;
        public bool Pausable
        {
            get { return m_pausable; }
            set { m_pausable = value; }
        }

        protected bool m_enablePhysics = true;
        public bool EnablePhysics
        {
            get { return m_enablePhysics; }
            set { m_enablePhysics = value; }
        }

        protected bool m_calcOrientation = true;
        public bool CalculateOrientation
        {
            get { return m_calcOrientation; }
            set { m_calcOrientation = value; }
        }

        protected Matrix m_Orientation = Matrix.Identity;
        public Matrix Orientation
        {
            get { return m_Orientation; }
            set { m_Orientation = value; }
        }

        protected Matrix m_Rotation = Matrix.Identity;
        public Matrix Rotation
        {
            get { return m_Rotation; }
            set { m_Rotation = value; }
        }

        protected Matrix m_Scale = Matrix.Identity;
        public Matrix Scale
        {
            get { return m_Scale; }
            set { m_Scale = value; }
        }

        protected Handle m_onDeathEvent;
        public Handle OnDeathEvent
        {
            get { return m_onDeathEvent; }
            set { m_onDeathEvent = value; }
        }

        protected Entity m_attachTarget = null;
        public Entity AttachTarget
        {
            get { return m_attachTarget; }
            set { m_attachTarget = value; }
        }

        protected Dictionary<Handle, Vector4> m_Markers = new Dictionary<Handle, Vector4>();
        public Dictionary<Handle, Vector4> Markers
        {
            get { return m_Markers; }
            set { m_Markers = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Entity()
        {
            // Group 0 is tested by default, matching the default CollisionGroup of 0.
            m_testCollisionGroups.Add(0);
        }

        /// <summary>
        /// Update is called once per tick.
        /// </summary>
        /// <param name="elapsedTime">The elapsed time since the last tick.</param>
        public virtual void Update(float elapsedTime)
        {
            #region calc orientation
            if (CalculateOrientation)
            {
                Vector3 front = Vector3.Normalize(Direction);
                // Crossing front with a parallel up vector would give a zero vector that cannot be
                // normalized, so Right is used as the helper axis when Direction points straight
                // up or down.
                Vector3 up =
                    front == Vector3.Up || front == Vector3.Down ? Vector3.Right : Vector3.Up;
                Vector3 right = Vector3.Normalize(Vector3.Cross(front, up));
                // Recomputing top from right and front makes the three axes mutually perpendicular
                // even when front is not level.
                Vector3 top = Vector3.Normalize(Vector3.Cross(right, front));
                Orientation = Matrix.CreateWorld(Vector3.Zero, front, top);
            }
			#endregion

            // Stored before any movement so other code can compare this tick's position with the
            // last one.
            OldPosition = Position;
            if (AttachTarget != null)
            {
                // An attached entity copies the target's position and skips all physics for this
                // tick.
                Position = AttachTarget.Position;
            }
            else if (EnablePhysics)
            {
                //y = (1/2)at^2 + v0t + y0
                Velocity += .5f * Acceleration * elapsedTime * elapsedTime;

                // Friction is applied after acceleration and before the speed cap.
                Velocity *= Friction;

                if (MaxSpeed >= 0)
                {
                    // Squared lengths avoid a square root; for example, velocity (3,4,0) with
                    // MaxSpeed 2 has 25 > 4 and becomes (1.2,1.6,0).
                    if (Velocity.LengthSquared() > MaxSpeed * MaxSpeed)
                    {
                        Velocity = Vector3.Normalize(Velocity);
                        Velocity *= MaxSpeed;
                    }
                }

                // When collision is enabled and MoveOnCollision is set, this method leaves
                // Position and the gravity step untouched.
                if (!EnableCollision || !MoveOnCollision)
                {
                    if (EnableGravity)
                    {
                        Velocity += Gravity * elapsedTime;
                    }
                    // Velocity is added to Position as it stands, without scaling by elapsedTime,
                    // so it is a per-tick displacement.
                    Position += Velocity;
                }
            }

            // Only Scale.M11 is used, so the sphere assumes uniform scaling along all axes.
            TransformedBoundingSphere = new CollisionSphere(BoundingSphere.Center * Scale.M11 + Position, BoundingSphere.Radius * Scale.M11);
            BoundingBox boundBox = new BoundingBox();
            // The box corners are transformed only when scale or orientation differs from
            // identity; Rotation plays no part here.
            if (Scale != Matrix.Identity || Orientation != Matrix.Identity)
            {
                Vector3[] points = new Vector3[BoundingBox.Points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    points[i] = Vector3.Transform(Vector3.Transform(BoundingBox.Points[i], Orientation), Scale);
                }
                boundBox.Set(points);
            }
            else
            {
                boundBox.Set(BoundingBox.Points);
            }
            Vector3 diff = (boundBox.Max - boundBox.Min) * 0.5f;
            // Only the box's size is kept and it is recentred on Position; a box from (-1,-1,-1)
            // to (1,1,1) at Position (5,0,0) becomes (4,-1,-1) to (6,1,1).
            boundBox.Set(Position - diff, Position + diff);
            TransformedBoundingBox = boundBox;
        }

        public virtual void OnAttack(Entity attacker, int damage)
        {
        }

        public virtual void OnDeath(Entity attacker)
        {
        }

        public virtual void OnMessage(Message message)
        {
        }

        public virtual void OnCollide(Entity collidedEnt)
        {
            // A null argument clears FreeFalling; a collision with another entity leaves it
            // unchanged here.
            if (collidedEnt == null)
            {
                FreeFalling = false;
            }
        }

        public virtual string GetName()
        {
            return "Entity";
        }

        public static Entity LoadEntity(string name)
        {
            Entity entity = null;

            if (entity == null)
            {
                throw new ArgumentException("Could not find entity with the name: " + name);
            }

            return entity;
        }
    }
}
