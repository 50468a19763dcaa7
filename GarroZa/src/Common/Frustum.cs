using System;
using Microsoft.Xna.Framework;

namespace Common
{
    /// <summary>
    /// A view frustum given by its corners: 0-3 on the near plane, 4-7 on the far plane.
    /// </summary>
    public class Frustum
    {
        protected Vector3[] m_points = new Vector3[8];
        /// <summary>
        /// The eight corners of the frustum.
        /// </summary>
        public Vector3[] Points
        {
            get { return m_points; }
        }

        /// <summary>
        /// Returns a new axis-aligned box around the corners.
        /// </summary>
        public BoundingBox GetAABB()
        {
            // This is a new box on each call, fitted to the corners as they are now; later changes
            // to Points don't reach it.
            BoundingBox box = new BoundingBox();
            box.Set(m_points);
            return box;
        }
    }
}
