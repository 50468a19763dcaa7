using System;
using Microsoft.Xna.Framework;

namespace Common
{
    /// <summary>
    /// An axis-aligned bounding box, given by its smallest and largest corner.
    /// </summary>
    public class BoundingBox
    {
        protected Vector3 m_min = Vector3.Zero;
        /// <summary>
        /// The corner with the smallest coordinates.
        /// </summary>
        public Vector3 Min
        {
            get { return m_min; }
            // Each setter rebuilds all eight corners, so Points always matches Min and Max after
            // an assignment.
            set { m_min = value; UpdatePoints(); }
        }

        protected Vector3 m_max = Vector3.Zero;
        /// <summary>
        /// The corner with the largest coordinates.
        /// </summary>
        public Vector3 Max
        {
            get { return m_max; }
            set { m_max = value; UpdatePoints(); }
        }

        protected Vector3[] m_points = new Vector3[8];
        /// <summary>
        /// The eight corners of the box.
        /// </summary>
        public Vector3[] Points
        {
            // This is the live array, refreshed in place by UpdatePoints; writing into it does not
            // change Min or Max.
            get { return m_points; }
        }

        /// <summary>
        /// Min and Max are zero and the corners start as zero vectors, so no UpdatePoints call is
        /// needed here.
        /// </summary>
        public BoundingBox()
        {
        }

        /// <summary>
        /// Copies another box.
        /// </summary>
        public BoundingBox(BoundingBox other)
        {
            m_min = other.Min;
            m_max = other.Max;
            UpdatePoints();
        }

        /// <summary>
        /// Fits the box around all the given points.
        /// </summary>
        public void Set(params Vector3[] points)
        {
            // points must hold at least one point; an empty array throws IndexOutOfRangeException
            // here.
            Vector3 min = points[0];
            Vector3 max = points[0];
            for (int i = 1; i < points.Length; i++)
            {
                min = new Vector3(Math.Min(min.X, points[i].X), Math.Min(min.Y, points[i].Y), Math.Min(min.Z, points[i].Z));
                max = new Vector3(Math.Max(max.X, points[i].X), Math.Max(max.Y, points[i].Y), Math.Max(max.Z, points[i].Z));
            }
            m_min = min;
            m_max = max;
            UpdatePoints();
        }

        /// <summary>
        /// Transforms the corners of a box and fits a new box around them.
        /// </summary>
        public static BoundingBox Transform(BoundingBox box, Matrix matrix)
        {
            Vector3[] points = new Vector3[box.Points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                // The refitted box holds the transformed box but can be larger: rotating a box
                // spanning -1..1 by 45° about Y widens its X span from 2 to about 2.83.
                points[i] = Vector3.Transform(box.Points[i], matrix);
            }
            BoundingBox result = new BoundingBox();
            result.Set(points);
            return result;
        }

        protected void UpdatePoints()
        {
            // Bit 0 of the index picks max X, bit 1 max Y, bit 2 max Z; corner 5 (binary 101) is
            // (max.X, min.Y, max.Z).
            m_points[0] = new Vector3(m_min.X, m_min.Y, m_min.Z);
            m_points[1] = new Vector3(m_max.X, m_min.Y, m_min.Z);
            m_points[2] = new Vector3(m_min.X, m_max.Y, m_min.Z);
            m_points[3] = new Vector3(m_max.X, m_max.Y, m_min.Z);
            m_points[4] = new Vector3(m_min.X, m_min.Y, m_max.Z);
            m_points[5] = new Vector3(m_max.X, m_min.Y, m_max.Z);
            m_points[6] = new Vector3(m_min.X, m_max.Y, m_max.Z);
            m_points[7] = new Vector3(m_max.X, m_max.Y, m_max.Z);
        }
    }
}
