using System;
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace GarroZa
{
    /// <summary>
    /// Camera class
    /// </summary>
    public class Camera
    {
        #region Constants
        /// <summary>
        /// Default move speed
        /// </summary>
        public const float DEFAULT_MOVESPEED = .5f;
        /// <summary>
        /// Default look speed
        /// </summary>
        public const float DEFAULT_LOOKSPEED = 2.2f;
        /// <summary>
        /// Default FOV
        /// </summary>
        public const float DEFAULT_FOV = .4167f;
        /// <summary>
        /// Default aspect
        /// </summary>
        public const float DEFAULT_ASPECT = 1.3333334f;
        /// <summary>
        /// Default near plane
        /// </summary>
        public const float DEFAULT_NEAR = .01f;
        /// <summary>
        /// Default far plane
        /// </summary>
        public const float DEFAULT_FAR = 100.0f;
        /// <summary>
        /// Default number of split frustums
        /// </summary>
        public const int DEFAULT_SPLITS = 4;

        #endregion

        /// <summary>
        /// Default constructor
        /// Creates a camera at {0,0,0} with a direction pointing {0,0,-1}
        /// </summary>
        public Camera()
        {
            // In XNA, Vector3.Forward is (0, 0, -1), so this sets up a right-handed frame looking
            // down -Z.
            m_vPosition = Vector3.Zero;
            m_vRight = Vector3.Right;
            m_vUp = Vector3.Up;
            m_vDirection = Vector3.Forward;
            m_Basis = Matrix.Identity;

            m_fMoveSpeed = DEFAULT_MOVESPEED;
            m_fLookSpeed = DEFAULT_LOOKSPEED;
            m_fFOV = DEFAULT_FOV;
            m_fAspect = DEFAULT_ASPECT;
            m_fNear = DEFAULT_NEAR;
            m_fFar = DEFAULT_FAR;

            m_Frustum = new Frustum();
        }

        /// <summary>
        /// Updates the camera and its matrices
        /// </summary>
        public virtual void Update()
        {
            // Move, Turn and LookAt change only the vectors; the matrices and frustum reflect them
            // only after this call. XNA rejects a field of view outside (0, π), a near or far
            // distance not above zero, and a near distance not below the far one.
            m_ViewMatrix = Matrix.CreateLookAt(Position, Position + Direction, Up);
            m_ProjMatrix = Matrix.CreatePerspectiveFieldOfView(m_fFOV, m_fAspect, m_fNear, m_fFar);
            m_Frustum = CreateFrustum(m_fNear, m_fFar);
        }

        /// <summary>
        /// Creates a frustum
        /// </summary>
        /// <param name="near">The near depth</param>
        /// <param name="far">The far depth</param>
        /// <returns>THe new frustum</returns>
        public Frustum CreateFrustum(float near, float far)
        {
            Frustum frustum = new Frustum();
            Vector3 vDirection = m_vDirection;

            // Precalculate more
            Vector3 vCrossRight = Vector3.Normalize(Vector3.Cross(m_vUp, vDirection));
            // With the default axes, Up × Forward is (-1, 0, 0) and this cross is (0, -1, 0).
            // Points[0] therefore comes out as the near top-right corner in world terms, but the
            // eight corners are the same set either way.
            Vector3 vCrossUp = Vector3.Normalize(Vector3.Cross(vCrossRight, vDirection));

            // Now get the points

            float hn = (float)Math.Tan(m_fFOV * .5) * near, wn = hn * m_fAspect;
            // The half extents at depth d are tan(FOV / 2) · d. With the defaults, tan(0.20835) ≈
            // 0.2114, giving hf ≈ 21.14 and wf ≈ 28.19 at the far plane of 100.
            float hf = (float)Math.Tan(m_fFOV * .5) * far, wf = hf * m_fAspect;

            Vector3 npos = m_vPosition + vDirection * near;
            Vector3 fpos = m_vPosition + vDirection * far;

            // Indices 0–3 are the near plane and 4–7 the far plane, in the same corner order, so i
            // and i + 4 form matching edges.
            frustum.Points[0] = npos - vCrossRight * wn - vCrossUp * hn;
            frustum.Points[1] = npos - vCrossRight * wn + vCrossUp * hn;
            frustum.Points[2] = npos + vCrossRight * wn + vCrossUp * hn;
            frustum.Points[3] = npos + vCrossRight * wn - vCrossUp * hn;

            frustum.Points[4] = fpos - vCrossRight * wf - vCrossUp * hf;
            frustum.Points[5] = fpos - vCrossRight * wf + vCrossUp * hf;
            frustum.Points[6] = fpos + vCrossRight * wf + vCrossUp * hf;
            frustum.Points[7] = fpos + vCrossRight * wf - vCrossUp * hf;

            return frustum;
        }

        /// <summary>
        /// Calculations for split positions
        /// </summary>
        protected void CalculateSplitPositions()
        {
            float near = NearPlane;
            float far = FarPlane;
            float numberOfFrustums = DEFAULT_SPLITS;
            // Weights logarithmic and uniform split distances equally. With near 0.01, far 100 and
            // 4 splits, the splits end at about 12.55, 25.50, 42.50 and 100.
            float lambda = .5f;
            float lastSplitDist = NearPlane;

            // The near plane must be above zero: at zero, far / near is infinite.
            for (uint i = 0; i < numberOfFrustums; ++i)
            {
                float splitFraction = (float)(i + 1) / numberOfFrustums;
                float log = near * (float)Math.Pow(far / near, splitFraction);
                float uniform = near + (far - near) * splitFraction;
                if (i < numberOfFrustums - 1)
                {
                    m_SplitDepths[i] = lambda * log + (1.0f - lambda) * uniform;
                }
                else
                {
                    // The last split is set to far exactly, so rounding in Pow cannot leave it
                    // short of the far plane.
                    m_SplitDepths[i] = far;
                }
                // Create split frustums
                m_SplitFrustums[i] = CreateFrustum(lastSplitDist, m_SplitDepths[i]);
                // Each split starts where the previous one ended, and the first starts at the near
                // plane.
                lastSplitDist = m_SplitDepths[i];
            }
        }

        /// <summary>
        /// Calculates the crop matrix for the split frustum
        /// </summary>
        /// <param name="splitFrustum">The Frustum</param>
        /// <param name="lightMatrix">The light view/projection matrix</param>
        /// <returns>The crop matrix</returns>
        public Matrix CalculateCropMatrix(Frustum splitFrustum, Matrix lightMatrix)
        {
            // In XNA's row-vector order the light matrix is applied first. The projection uses
            // fixed near and far values of 0.1 and 10, not this camera's planes.
            Matrix lightProjectionMatrix = lightMatrix * Matrix.CreatePerspectiveFieldOfView(FOV, Aspect, .1f, 10.0f);
            Common.BoundingBox cropBB = Common.BoundingBox.Transform(splitFrustum.GetAABB(), lightProjectionMatrix);
            // The depth range starts at 0 rather than at the split's nearest point, so anything
            // between the light and the split still maps inside 0..1.
            cropBB.Min = new Vector3(cropBB.Min.X, cropBB.Min.Y, 0);

            // Maps the box's X and Y onto -1..1. For example, Min -0.5 and Max 1.5 give scale 1
            // and offset -0.5. A box with zero width or height divides by zero.
            float scaleX = 2.0f / (cropBB.Max.X - cropBB.Min.X);
            float scaleY = 2.0f / (cropBB.Max.Y - cropBB.Min.Y);
            float offsetX = -0.5f * (cropBB.Max.X + cropBB.Min.X) * scaleX;
            float offsetY = -0.5f * (cropBB.Max.Y + cropBB.Min.Y) * scaleY;
            float scaleZ, offsetZ;

            // Maps Min.Z..Max.Z onto 0..1.
            scaleZ = 1.0f / (cropBB.Max.Z - cropBB.Min.Z);
            offsetZ = -cropBB.Min.Z * scaleZ;

            // The offsets sit in the fourth row because XNA matrices translate row vectors.
            Matrix cropMatrix = new Matrix(
                scaleX, 0.0f, 0.0f, 0.0f,
                0.0f, scaleY, 0.0f, 0.0f,
                0.0f, 0.0f, scaleZ, 0.0f,
                offsetX, offsetY, offsetZ, 1.0f);

            return cropMatrix;
        }

        public void CalculateSplitsAndCropMatrices(Matrix lightMatrix)
        {
            // Splits are rebuilt from the current near and far planes before cropping.
            // SplitFrustums holds nulls until this first runs.
            CalculateSplitPositions();
            for (int i = 0; i < DEFAULT_SPLITS; ++i)
            {
                m_CropMatrices[i] = CalculateCropMatrix(SplitFrustums[i], lightMatrix);
            }
        }

        /// <summary>
        /// Allows the camera to move 
        /// </summary>
        /// <param name="x">Horizontal movement value</param>
        /// <param name="y">Vertical movement value</param>
        /// <param name="z">Zoom movement value</param>
        /// <param name="timeScale">Time elapsed since last tick</param>
        public void Move(float x, float y, float z, float timeScale)
        {
            // Moves along the camera's current axes, scaled by speed and time. For example, x = 1,
            // MoveSpeed 0.5 and timeScale 2 move 1 unit right.
            m_vPosition += z * MoveSpeed * timeScale * Direction;
            m_vPosition += y * MoveSpeed * timeScale * Up;
            m_vPosition += x * MoveSpeed * timeScale * Right;
        }

        /// <summary>
        /// Allows the camera to turn
        /// </summary>
        /// <param name="x">Horizontal movement value</param>
        /// <param name="y">Vertical movement value</param>
        /// <param name="timeScale">Time elapsed since last tick</param>
        public void Turn(float x, float y, float timeScale)
        {
            // Rotate direction around the up and right vector
            Matrix mRotate = Matrix.CreateFromAxisAngle(Up, x * LookSpeed * timeScale) *
                Matrix.CreateFromAxisAngle(Right, y * LookSpeed * timeScale);
            // Normalizing here stops rounding drift from growing the direction's length over many
            // turns.
            m_vDirection = Vector3.Normalize(Vector3.Transform(m_vDirection, mRotate));

            // Update axes
            RecalcUpRightVecs();
        }

        /// <summary>
        /// Does the camera's looking at for it.
        /// </summary>
        /// <param name="target">Indicates where the camera is to look</param>
        public void LookAt(Vector3 target)
        {
            // A target equal to Position gives a zero vector, and normalizing it yields NaN.
            m_vDirection = Vector3.Normalize(target - m_vPosition);
            RecalcUpRightVecs();
        }

        /// <summary>
        /// Recalculate camera axes (Right and Up)
        /// </summary>
        protected void RecalcUpRightVecs()
        {
            // Up and Right are rebuilt from Basis.Up rather than the previous Up, so no roll
            // builds up. A direction parallel to Basis.Up makes the cross product zero and the
            // axes NaN.
            m_vRight = Vector3.Normalize(Vector3.Cross(m_vDirection, m_Basis.Up));
            m_vUp = Vector3.Normalize(Vector3.Cross(m_vRight, m_vDirection));
        }

        /// <summary>
        /// The view matrix from this camera
        /// </summary>
        public Matrix ViewMatrix
        {
            get { return m_ViewMatrix; }
        }


        /// <summary>
        /// The projection matrix from this camera
        /// </summary>
        public Matrix ProjectionMatrix
        {
            get { return m_ProjMatrix; }
        }

        /// <summary>
        /// The view frustum for this camera
        /// </summary>
        public Frustum ViewFrustum
        {
            get { return m_Frustum; }
        }

        /// <summary>
        /// Gets the camera's right vector
        /// </summary>
        public Vector3 Right
        {
            get { return m_vRight; }
        }


        /// <summary>
        /// Gets the camera's up vector
        /// </summary>
        public Vector3 Up
        {
            get { return m_vUp; }
        }


        /// <summary>
        /// Gets the camera's direction
        /// </summary>
        public Vector3 Direction
        {
            get { return m_vDirection; }
        }

        /// <summary>
        /// Gets or sets the camera's position
        /// </summary>
        public Vector3 Position
        {
            get { return m_vPosition; }
            set { m_vPosition = value; }
        }

        /// <summary>
        /// Gets or sets the camera's basis/new up (defaults to world up)
        /// </summary>
        public Matrix Basis
        {
            get { return m_Basis; }
            set { m_Basis = value; }
        }

        /// <summary>
        /// Gets or sets the movement speed of the camera
        /// </summary>
        public float MoveSpeed
        {
            get { return m_fMoveSpeed; }
            // Negative values clamp to 0, and a speed of 0 stops movement. The plane, aspect and
            // FOV setters also allow 0, which the projection in Update rejects.
            set { m_fMoveSpeed = (value > 0) ? value : 0; }
        }

        /// <summary>
        /// Gets or sets the look speed of the camera
        /// </summary>
        public float LookSpeed
        {
            get { return m_fLookSpeed; }
            set { m_fLookSpeed = (value > 0) ? value : 0; }
        }

        /// <summary>
        /// Gets or sets the near plane of the camera
        /// </summary>
        public float NearPlane
        {
            get { return m_fNear; }
            set { m_fNear = (value > 0) ? value : 0; }
        }

        /// <summary>
        /// Gets or sets the far plane of the camera
        /// </summary>
        public float FarPlane
        {
            get { return m_fFar; }
            set { m_fFar = (value > 0) ? value : 0; }
        }

        /// <summary>
        /// Gets or sets the aspect ratio of the camera
        /// </summary>
        public float Aspect
        {
            get { return m_fAspect; }
            set { m_fAspect = (value > 0) ? value : 0; }
        }

        /// <summary>
        /// Gets or sets the field of view of the camera
        /// </summary>
        public float FOV
        {
            get { return m_fFOV; }
            set { m_fFOV = (value >= 0) ? value : 0; }
        }

        /// <summary>
        /// Gets the split frustums for the camera
        /// </summary>
        public Frustum[] SplitFrustums
        {
            get { return m_SplitFrustums; }
        }

        /// <summary>
        /// Gets the split depths for the camera
        /// </summary>
        public float[] SplitDepths
        {
            get { return m_SplitDepths; }
        }

        /// <summary>
        /// Gets the crop matrices for the camera
        /// </summary>
        public Matrix[] CropMatrices
        {
            get { return m_CropMatrices; }
        }

        #region Variables

        /// <summary>
        ///  Pure Up/Pure Right. Use these to recalculate the Up and Right vectors correctly
        /// </summary>
        protected Vector3 m_vUp, m_vPosition, m_vRight, m_vDirection;

        /// <summary>
        /// The camera's basis/new up (defaults to world coordinates)
        /// </summary>
        protected Matrix m_Basis;

        protected float m_fMoveSpeed, m_fLookSpeed,
            m_fFOV, m_fNear, m_fFar, m_fAspect;

        // Matrices
        protected Matrix m_ViewMatrix, m_ProjMatrix;
        protected Frustum m_Frustum;

        protected Frustum[] m_SplitFrustums = new Frustum[DEFAULT_SPLITS];
        protected float[] m_SplitDepths = new float[DEFAULT_SPLITS];
        protected Matrix[] m_CropMatrices = new Matrix[DEFAULT_SPLITS];
        #endregion
    }

    /// <summary>
    /// An overhead camera, following a certain entity
    /// </summary>
    public class OverheadCamera : Camera
    {
        /// <summary>
        /// Max distance (units) from camera to its target
        /// </summary>
        protected float m_maxDistance = 70;
        /// <summary>
        /// Min distance (units) from camera to its target
        /// </summary>
        protected float m_minDistance = 15;
        /// <summary>
        /// Max angle (radians) between camera and its target (from its horizontal plane)
        /// </summary>
        protected float m_maxAngle = (float)Math.PI / 2;
        /// <summary>
        /// Min angle (radians) between camera and its target (from its horizontal plane)
        /// </summary>
        protected float m_minAngle = 0.000001f; // Can't equal 0 because we are represented by a unit circle around target

        /// <summary>
        /// Ctor
        /// </summary>
        public OverheadCamera()
        {
            // Fields are assigned directly here, so the clamping in Distance and Angle does not
            // apply to these starting values.
            m_target = null;
            m_distance = 50;
            m_angle = Vector2.Zero;
            m_angle.X = (float)Math.PI / 4;
            m_worldBasis = Matrix.Identity;
        }

        /// <summary>
        /// Rotate the camera around a circle based on given plane defined by
        /// angle.X and angle.Y with distance as radius from its target.
        /// </summary>
        public override void Update()
        {
            if (Target != null)
            {
                // Get radius of unit circle around target. Create rotation matrix from X angle
                // (x axis) to find position around target. Pass cam forward down the matrix
                // to the target location.
                Matrix rotationMat = Matrix.CreateRotationX(Angle.X);
                // Angle.X is measured from WorldBasis.Up. At π/4 with distance 50 and world up,
                // the offset is (0, 35.36, 35.36): the camera sits above the target and toward +Z.
                // At 0 the camera would look straight down Basis.Up, making Right NaN.
                Position = Target.Position + Vector3.Transform(WorldBasis.Up, rotationMat) * Distance;

                // Look at the target. 
                LookAt(Target.Position);
            }

            // Runs last so the matrices use the new position and direction.
            base.Update();
        }

        /// <summary>
        /// The entity to center the camera on
        /// </summary>
        public Entity Target
        {
            get { return m_target; }
            set { m_target = value; }
        }

        /// <summary>
        /// The distance to zoom in and out to the Target
        /// </summary>
        public float Distance
        {
            get { return m_distance; }
            // If MinDistance exceeds MaxDistance, MaxDistance wins. Changing either limit does not
            // re-clamp the current distance.
            set { m_distance = Math.Min(Math.Max(value, MinDistance), MaxDistance); } // Clamp d between min and max
        }

        /// <summary>
        /// The angle to use for the camera when revolving around its target
        /// </summary>
        public Vector2 Angle
        {
            get { return m_angle; }
            set {
                // Clamp x between min and max
                m_angle.X = Math.Min(Math.Max(value.X, MinAngle), MaxAngle);
                // Clamp y between min and max
                m_angle.Y = Math.Min(Math.Max(value.Y, MinAngle), MaxAngle);
            }
        }

        /// <summary>
        /// Maximum distance the camera can zoom away from its target
        /// </summary>
        public float MaxDistance
        {
            set { m_maxDistance = value; }
            get { return m_maxDistance; }
        }

        /// <summary>
        /// Minimum distance the camera can zoom towards its target
        /// </summary>
        public float MinDistance
        {
            set { m_minDistance = value; }
            get { return m_minDistance; }
        }

        /// <summary>
        /// Max angle (radians) between camera and its target (from its horizontal plane)
        /// </summary>
        public float MaxAngle
        {
            set { m_maxAngle = value; }
            get { return m_maxAngle; }
        }

        /// <summary>
        /// Min angle (radians) between camera and its target (from its horizontal plane)
        /// </summary>
        public float MinAngle
        {
            set { m_minAngle = value; }
            get { return m_minAngle; }
        }

        /// <summary>
        /// Get or set the world basis
        /// </summary>
        public Matrix WorldBasis
        {
            set { m_worldBasis = value; }
            get { return m_worldBasis; }
        }

        // Target entity
        protected Entity m_target;

        // Distance from camera to target
        protected float m_distance;

        // Angle from camera to target
        protected Vector2 m_angle;

        // Axis-align basis matrix with world space
        protected Matrix m_worldBasis;
    }
}
