using System;
using GarroZa;
using Microsoft.Xna.Framework;

namespace Common
{
    /// <summary>
    /// A triangle of collision geometry. The front face is the one whose vertices run clockwise;
    /// FaceNormal points out of it, and Plane holds that normal with D = FaceNormal·V0, so that
    /// the distance of a point p to the plane is Normal·p - D.
    /// </summary>
    public class Triangle
    {
        protected Vertex m_v0;
        public Vertex V0
        {
            get { return m_v0; }
            // Only assigning a vertex marks the plane stale; FaceNormal and Plane recompute it on
            // their next read.
            set { m_v0 = value; m_dirty = true; }
        }

        protected Vertex m_v1;
        public Vertex V1
        {
            get { return m_v1; }
            set { m_v1 = value; m_dirty = true; }
        }

        protected Vertex m_v2;
        public Vertex V2
        {
            get { return m_v2; }
            set { m_v2 = value; m_dirty = true; }
        }

        protected bool m_dirty = true;

        protected Vector3 m_faceNormal;
        /// <summary>
        /// The unit normal of the front face.
        /// </summary>
        public Vector3 FaceNormal
        {
            get { UpdatePlane(); return m_faceNormal; }
        }

        protected Plane m_plane;
        /// <summary>
        /// The plane of the triangle: Normal is FaceNormal, D is FaceNormal·V0.
        /// </summary>
        public Plane Plane
        {
            get { UpdatePlane(); return m_plane; }
        }

        public Triangle()
        {
        }

        /// <summary>
        /// Creates a triangle from three vertices, clockwise seen from its front.
        /// </summary>
        public static Triangle CreateTriangle(Vertex v0, Vertex v1, Vertex v2)
        {
            Triangle triangle = new Triangle();
            triangle.V0 = v0;
            triangle.V1 = v1;
            triangle.V2 = v2;
            triangle.UpdatePlane();
            return triangle;
        }

        protected void UpdatePlane()
        {
            if (m_dirty)
            {
                // The argument order sets the facing: v0=(0,0,0), v1=(1,0,0), v2=(0,1,0) gives the
                // normal (0,0,-1). Collinear vertices give a zero cross product, which normalises
                // to NaN.
                m_faceNormal = Vector3.Normalize(Vector3.Cross(m_v2.Position - m_v0.Position, m_v1.Position - m_v0.Position));
                // XNA's Plane keeps the second argument as D, so Normal·p - D is the signed
                // distance to the plane.
                m_plane = new Plane(m_faceNormal, Vector3.Dot(m_faceNormal, m_v0.Position));
                m_dirty = false;
            }
        }
    }
}
