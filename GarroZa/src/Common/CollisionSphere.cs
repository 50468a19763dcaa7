using System;
using Microsoft.Xna.Framework;

namespace Common
{
    /// <summary>
    /// A sphere used for collision tests.
    /// </summary>
    public class CollisionSphere
    {
        protected Vector3 m_center;
        /// <summary>
        /// The centre of the sphere.
        /// </summary>
        public Vector3 Center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        protected float m_radius;
        /// <summary>
        /// The radius of the sphere.
        /// </summary>
        public float Radius
        {
            get { return m_radius; }
            set { m_radius = value; }
        }

        public CollisionSphere(Vector3 center, float radius)
        {
            m_center = center;
            m_radius = radius;
        }

        /// <summary>
        /// Copies another sphere.
        /// </summary>
        public CollisionSphere(CollisionSphere other)
        {
            // Vector3 is a value type, so this copy keeps no link to other; later changes to
            // either sphere don't reach the other.
            m_center = other.Center;
            m_radius = other.Radius;
        }
    }
}
