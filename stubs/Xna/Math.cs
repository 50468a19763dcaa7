// Stands in for XNA Framework 3.1 (Microsoft.Xna.Framework): the math types the game and engine call.
// Does: real math with XNA's conventions (row vectors, right-handed, public fields), handed to System.Numerics.
// Doesn't: carry the members nobody calls (no Quaternion, no XNA BoundingBox: Common.BoundingBox takes that name).
using System;
using System.Collections.Generic;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Two-component vector.
    /// </summary>
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y) { X = x; Y = y; }
        public Vector2(float value) { X = value; Y = value; }

        public static Vector2 Zero { get { return new Vector2(0f); } }
        public static Vector2 One { get { return new Vector2(1f); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
        public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
    }

    /// <summary>
    /// Three-component vector.
    /// </summary>
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) { X = value; Y = value; Z = value; }
        public Vector3(Vector2 value, float z) { X = value.X; Y = value.Y; Z = z; }

        internal N.Vector3 ToNumerics() { return new N.Vector3(X, Y, Z); }
        internal static Vector3 From(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

        public static Vector3 Zero { get { return new Vector3(0f); } }
        public static Vector3 One { get { return new Vector3(1f); } }
        public static Vector3 UnitY { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 Up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 Down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 Right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 Forward { get { return new Vector3(0f, 0f, -1f); } }
        public static Vector3 Backward { get { return new Vector3(0f, 0f, 1f); } }

        public float Length() { return ToNumerics().Length(); }
        public float LengthSquared() { return ToNumerics().LengthSquared(); }
        /// <summary>Normalizes this vector in place.</summary>
        public void Normalize() { this = Normalize(this); }

        public static Vector3 Normalize(Vector3 v) { return From(N.Vector3.Normalize(v.ToNumerics())); }
        public static float Dot(Vector3 a, Vector3 b) { return N.Vector3.Dot(a.ToNumerics(), b.ToNumerics()); }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return From(N.Vector3.Cross(a.ToNumerics(), b.ToNumerics())); }
        public static float Distance(Vector3 a, Vector3 b) { return N.Vector3.Distance(a.ToNumerics(), b.ToNumerics()); }
        public static float DistanceSquared(Vector3 a, Vector3 b) { return N.Vector3.DistanceSquared(a.ToNumerics(), b.ToNumerics()); }
        /// <summary>Transforms the position (w = 1) by the matrix, as a row vector.</summary>
        public static Vector3 Transform(Vector3 position, Matrix matrix) { return From(N.Vector3.Transform(position.ToNumerics(), matrix.ToNumerics())); }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 v) { return new Vector3(-v.X, -v.Y, -v.Z); }
        public static Vector3 operator *(Vector3 v, float s) { return new Vector3(v.X * s, v.Y * s, v.Z * s); }
        public static Vector3 operator *(float s, Vector3 v) { return new Vector3(v.X * s, v.Y * s, v.Z * s); }
        public static Vector3 operator /(Vector3 v, float s) { return new Vector3(v.X / s, v.Y / s, v.Z / s); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
    }

    /// <summary>
    /// Four-component vector.
    /// </summary>
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Vector4(Vector3 value, float w) { X = value.X; Y = value.Y; Z = value.Z; W = w; }

        public static Vector4 One { get { return new Vector4(1f, 1f, 1f, 1f); } }

        public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
    }

    /// <summary>
    /// 4x4 matrix, row vectors (the translation is in M41..M43), right-handed.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14,
                      float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34,
                      float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        internal N.Matrix4x4 ToNumerics()
        {
            return new N.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
        }

        internal static Matrix From(N.Matrix4x4 m)
        {
            return new Matrix(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44);
        }

        public static Matrix Identity { get { return From(N.Matrix4x4.Identity); } }

        public Vector3 Translation
        {
            get { return new Vector3(M41, M42, M43); }
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }
        /// <summary>
        /// Forward and Up can only be read here; XNA's Matrix also lets each of them be set.
        /// </summary>
        public Vector3 Forward { get { return new Vector3(-M31, -M32, -M33); } }
        public Vector3 Up { get { return new Vector3(M21, M22, M23); } }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return From(N.Matrix4x4.CreateLookAt(cameraPosition.ToNumerics(), cameraTarget.ToNumerics(), cameraUpVector.ToNumerics()));
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            return From(N.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
        }

        public static Matrix CreateOrthographic(float width, float height, float zNearPlane, float zFarPlane)
        {
            return From(N.Matrix4x4.CreateOrthographic(width, height, zNearPlane, zFarPlane));
        }

        public static Matrix CreateTranslation(Vector3 position) { return From(N.Matrix4x4.CreateTranslation(position.ToNumerics())); }
        public static Matrix CreateTranslation(float x, float y, float z) { return From(N.Matrix4x4.CreateTranslation(x, y, z)); }
        public static Matrix CreateScale(float scale) { return From(N.Matrix4x4.CreateScale(scale)); }
        public static Matrix CreateScale(float x, float y, float z) { return From(N.Matrix4x4.CreateScale(x, y, z)); }
        public static Matrix CreateRotationX(float radians) { return From(N.Matrix4x4.CreateRotationX(radians)); }
        public static Matrix CreateRotationY(float radians) { return From(N.Matrix4x4.CreateRotationY(radians)); }
        public static Matrix CreateRotationZ(float radians) { return From(N.Matrix4x4.CreateRotationZ(radians)); }
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle) { return From(N.Matrix4x4.CreateFromAxisAngle(axis.ToNumerics(), angle)); }

        public static Matrix CreateWorld(Vector3 position, Vector3 forward, Vector3 up)
        {
            return From(N.Matrix4x4.CreateWorld(position.ToNumerics(), forward.ToNumerics(), up.ToNumerics()));
        }

        /// <summary>
        /// A null camera forward reaches System.Numerics as Vector3.Forward, which System.Numerics
        /// negates when the object and camera coincide, so that fallback faces +Z here; XNA uses
        /// Vector3.Forward itself, -Z, in that case.
        /// </summary>
        public static Matrix CreateBillboard(Vector3 objectPosition, Vector3 cameraPosition, Vector3 cameraUpVector, Nullable<Vector3> cameraForwardVector)
        {
            return From(N.Matrix4x4.CreateBillboard(objectPosition.ToNumerics(), cameraPosition.ToNumerics(), cameraUpVector.ToNumerics(),
                (cameraForwardVector ?? Vector3.Forward).ToNumerics()));
        }

        /// <summary>
        /// When the object and camera coincide, a null camera forward gives the negation of
        /// Vector3.Forward here, +Z, as in CreateBillboard; XNA falls back to Vector3.Forward
        /// itself.
        /// </summary>
        public static Matrix CreateConstrainedBillboard(Vector3 objectPosition, Vector3 cameraPosition, Vector3 rotateAxis, Nullable<Vector3> cameraForwardVector, Nullable<Vector3> objectForwardVector)
        {
            return From(N.Matrix4x4.CreateConstrainedBillboard(objectPosition.ToNumerics(), cameraPosition.ToNumerics(), rotateAxis.ToNumerics(),
                (cameraForwardVector ?? Vector3.Forward).ToNumerics(), (objectForwardVector ?? Vector3.Forward).ToNumerics()));
        }

        /// <summary>The inverse; a singular matrix gives NaNs, as in XNA.</summary>
        public static Matrix Invert(Matrix matrix)
        {
            N.Matrix4x4 result;
            N.Matrix4x4.Invert(matrix.ToNumerics(), out result);
            return From(result);
        }

        public static Matrix Transpose(Matrix matrix) { return From(N.Matrix4x4.Transpose(matrix.ToNumerics())); }

        public static Matrix operator *(Matrix a, Matrix b) { return From(a.ToNumerics() * b.ToNumerics()); }
        public static bool operator ==(Matrix a, Matrix b) { return a.ToNumerics() == b.ToNumerics(); }
        public static bool operator !=(Matrix a, Matrix b) { return !(a == b); }
    }

    /// <summary>
    /// A plane: a normal and a distance (the engine decides the sign convention of D).
    /// </summary>
    public struct Plane
    {
        public Vector3 Normal;
        public float D;

        public Plane(Vector3 normal, float d) { Normal = normal; D = d; }
    }

    /// <summary>
    /// A ray: a start and a direction.
    /// </summary>
    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction) { Position = position; Direction = direction; }
    }

    /// <summary>
    /// A sphere, built from points.
    /// </summary>
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius) { Center = center; Radius = radius; }

        /// <summary>
        /// Ritter's fit: the sphere over the widest pair of axis extremes (on equal spans X before Y before Z),
        /// grown until it holds every point.
        /// </summary>
        public static BoundingSphere CreateFromPoints(IEnumerable<Vector3> points)
        {
            if (points == null) { throw new ArgumentNullException("points"); }
            List<Vector3> list = new List<Vector3>(points);
            if (list.Count == 0) { throw new ArgumentException("No points given."); }

            Vector3 minX = list[0], maxX = list[0], minY = list[0], maxY = list[0], minZ = list[0], maxZ = list[0];
            foreach (Vector3 p in list)
            {
                if (p.X < minX.X) { minX = p; }
                if (p.X > maxX.X) { maxX = p; }
                if (p.Y < minY.Y) { minY = p; }
                if (p.Y > maxY.Y) { maxY = p; }
                if (p.Z < minZ.Z) { minZ = p; }
                if (p.Z > maxZ.Z) { maxZ = p; }
            }
            Vector3 a = minX, b = maxX;
            if (Vector3.DistanceSquared(minY, maxY) > Vector3.DistanceSquared(a, b)) { a = minY; b = maxY; }
            if (Vector3.DistanceSquared(minZ, maxZ) > Vector3.DistanceSquared(a, b)) { a = minZ; b = maxZ; }

            Vector3 center = (a + b) * 0.5f;
            float radius = Vector3.Distance(a, b) * 0.5f;
            foreach (Vector3 p in list)
            {
                float distance = Vector3.Distance(p, center);
                if (distance > radius)
                {
                    float newRadius = (radius + distance) * 0.5f;
                    center = center + (p - center) * ((newRadius - radius) / distance);
                    radius = newRadius;
                }
            }
            return new BoundingSphere(center, radius);
        }
    }

    /// <summary>
    /// The frustum of a view-projection matrix; only its corners are used.
    /// </summary>
    public class BoundingFrustum
    {
        private Matrix m_matrix;

        public BoundingFrustum(Matrix value) { m_matrix = value; }

        /// <summary>
        /// The eight corners: near plane first (top-left, top-right, bottom-right, bottom-left), then the far plane.
        /// </summary>
        public Vector3[] GetCorners()
        {
            N.Matrix4x4 inverse;
            N.Matrix4x4.Invert(m_matrix.ToNumerics(), out inverse);
            float[,] clip = { { -1, 1, 0 }, { 1, 1, 0 }, { 1, -1, 0 }, { -1, -1, 0 }, { -1, 1, 1 }, { 1, 1, 1 }, { 1, -1, 1 }, { -1, -1, 1 } };
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                N.Vector4 p = N.Vector4.Transform(new N.Vector4(clip[i, 0], clip[i, 1], clip[i, 2], 1f), inverse);
                corners[i] = new Vector3(p.X / p.W, p.Y / p.W, p.Z / p.W);
            }
            return corners;
        }
    }

    /// <summary>
    /// Angle and range helpers.
    /// </summary>
    public static class MathHelper
    {
        public const float TwoPi = 6.28318548f;

        public static float ToRadians(float degrees) { return degrees * 0.0174532924f; }

        public static float Clamp(float value, float min, float max)
        {
            value = value > max ? max : value;
            return value < min ? min : value;
        }

        /// <summary>Brings an angle into (-pi, pi].</summary>
        public static float WrapAngle(float angle)
        {
            angle = (float)Math.IEEERemainder(angle, TwoPi);
            if (angle <= -3.14159274f) { angle += TwoPi; }
            else if (angle > 3.14159274f) { angle -= TwoPi; }
            return angle;
        }
    }

    /// <summary>
    /// 32-bit RGBA colour (a struct with settable channels, as in 3.1).
    /// </summary>
    public struct Color
    {
        private byte m_r, m_g, m_b, m_a;

        internal Color(byte r, byte g, byte b, byte a) { m_r = r; m_g = g; m_b = b; m_a = a; }

        /// <summary>From a vector of 0..1 channels (clamped).</summary>
        public Color(Vector4 vector)
        {
            m_r = ToByte(vector.X); m_g = ToByte(vector.Y); m_b = ToByte(vector.Z); m_a = ToByte(vector.W);
        }

        private static byte ToByte(float value) { return (byte)Math.Round(MathHelper.Clamp(value, 0f, 1f) * 255f); }

        public byte R { get { return m_r; } }
        /// <summary>
        /// Here R can only be read, A can only be written, and G and B are absent; in XNA 3.1 each
        /// of R, G, B and A can be both read and set.
        /// </summary>
        public byte A { set { m_a = value; } }

        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Pink { get { return new Color(255, 192, 203, 255); } }
    }

    /// <summary>
    /// Integer rectangle.
    /// </summary>
    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }
}
