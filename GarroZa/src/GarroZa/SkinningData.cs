using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GarroZa
{
    /// <summary>
    /// The skeleton, animation clips and markers of a skinned model (the Tag of its Model);
    /// the engine's own copy of the XNA Skinned Model sample, with markers added
    /// </summary>
    public class SkinningData
    {
        #region Variables
        /// <summary>
        /// Every collection starts empty rather than null, so a model without clips or markers
        /// reads without null checks; the setters can still store null.
        /// </summary>
        protected Dictionary<string, AnimationClip> m_animationClips = new Dictionary<string, AnimationClip>();
        protected List<Matrix> m_bindPose = new List<Matrix>();
        protected List<Matrix> m_inverseBindPose = new List<Matrix>();
        /// <summary>
        /// BindPose, InverseBindPose and SkeletonHierarchy are all read by the same bone index that
        /// Keyframe.Bone holds.
        /// </summary>
        protected List<int> m_skeletonHierarchy = new List<int>();
        protected Dictionary<string, Vector4> m_markers = new Dictionary<string, Vector4>();
        #endregion

        /// <summary>
        /// The animation clips, by name
        /// </summary>
        public Dictionary<string, AnimationClip> AnimationClips
        {
            get { return m_animationClips; }
            // The setter swaps the reference, so anyone still holding the old dictionary keeps
            // seeing the old clips.
            set { m_animationClips = value; }
        }

        /// <summary>
        /// The transform of each bone relative to its parent in the bind pose
        /// </summary>
        public List<Matrix> BindPose
        {
            get { return m_bindPose; }
            set { m_bindPose = value; }
        }

        /// <summary>
        /// The inverse of each bone's world transform in the bind pose
        /// </summary>
        public List<Matrix> InverseBindPose
        {
            get { return m_inverseBindPose; }
            set { m_inverseBindPose = value; }
        }

        /// <summary>
        /// The index of each bone's parent (-1 for the root)
        /// </summary>
        public List<int> SkeletonHierarchy
        {
            get { return m_skeletonHierarchy; }
            set { m_skeletonHierarchy = value; }
        }

        /// <summary>
        /// Named points of the model, e.g. BoundingSphere (centre, radius), BoundingBoxMin and BoundingBoxMax
        /// </summary>
        public Dictionary<string, Vector4> Markers
        {
            get { return m_markers; }
            set { m_markers = value; }
        }
    }

    /// <summary>
    /// One animation of a skinned model: a length and the bone keyframes in time order
    /// </summary>
    public class AnimationClip
    {
        #region Variables
        protected TimeSpan m_duration;
        /// <summary>
        /// One list holds the keyframes of all bones; adding to it does not sort, so whoever fills
        /// it keeps the time order.
        /// </summary>
        protected List<Keyframe> m_keyframes = new List<Keyframe>();
        #endregion

        /// <summary>
        /// The length of the clip
        /// </summary>
        public TimeSpan Duration
        {
            get { return m_duration; }
            set { m_duration = value; }
        }

        /// <summary>
        /// The keyframes of every bone, sorted by time
        /// </summary>
        public List<Keyframe> Keyframes
        {
            get { return m_keyframes; }
            set { m_keyframes = value; }
        }
    }

    /// <summary>
    /// The transform of one bone at one point in time
    /// </summary>
    public class Keyframe
    {
        #region Variables
        protected int m_bone;
        protected TimeSpan m_time;
        /// <summary>
        /// Identity rather than the all-zero default, so a keyframe whose transform is never set
        /// leaves the bone at its parent's transform instead of collapsing it.
        /// </summary>
        protected Matrix m_transform = Matrix.Identity;
        #endregion

        /// <summary>
        /// Index of the bone
        /// </summary>
        public int Bone
        {
            get { return m_bone; }
            set { m_bone = value; }
        }

        /// <summary>
        /// Time from the start of the clip
        /// </summary>
        public TimeSpan Time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        /// <summary>
        /// The bone's transform relative to its parent
        /// </summary>
        public Matrix Transform
        {
            get { return m_transform; }
            set { m_transform = value; }
        }
    }
}
