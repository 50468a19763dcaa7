using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GarroZa
{
    /// <summary>
    /// Plays the animation clips of a skinned model and computes its bone transforms
    /// (the engine's copy of the XNA Skinned Model sample, with non-looping clips added)
    /// </summary>
    public class AnimationPlayer
    {
        #region Variables
        protected AnimationClip m_currentClip;
        protected TimeSpan m_currentTime;
        protected int m_currentKeyframe;
        protected bool m_loop;

        protected Matrix[] m_boneTransforms;
        protected Matrix[] m_worldTransforms;
        protected Matrix[] m_skinTransforms;

        protected SkinningData m_skinningData;
        #endregion

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="skinningData">The skeleton and clips of the model</param>
        public AnimationPlayer(SkinningData skinningData)
        {
            if (skinningData == null)
            {
                throw new ArgumentNullException("skinningData");
            }

            m_skinningData = skinningData;

            // All three arrays are sized by the bind pose; SkeletonHierarchy and InverseBindPose
            // must hold an entry for each of these bones.
            m_boneTransforms = new Matrix[skinningData.BindPose.Count];
            m_worldTransforms = new Matrix[skinningData.BindPose.Count];
            m_skinTransforms = new Matrix[skinningData.BindPose.Count];
        }

        /// <summary>
        /// Starts playing a clip from its start
        /// </summary>
        /// <param name="clip">The clip to play</param>
        /// <param name="loop">If the clip starts again at its end, else it stops there</param>
        public void StartClip(AnimationClip clip, bool loop)
        {
            if (clip == null)
            {
                throw new ArgumentNullException("clip");
            }

            m_currentClip = clip;
            m_currentTime = TimeSpan.Zero;
            m_currentKeyframe = 0;
            m_loop = loop;

            // Initialize bone transforms to the bind pose.
            m_skinningData.BindPose.CopyTo(m_boneTransforms, 0);
        }

        /// <summary>
        /// Advances the current animation and updates the bone transforms
        /// </summary>
        /// <param name="time">The new time, or the elapsed time if relativeToCurrentTime</param>
        /// <param name="relativeToCurrentTime">If time is added to the current time</param>
        /// <param name="rootTransform">The transform of the root bone</param>
        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform)
        {
            // The order matters: world transforms read the bone transforms, and skin transforms
            // read the world transforms.
            UpdateBoneTransforms(time, relativeToCurrentTime);
            UpdateWorldTransforms(rootTransform);
            UpdateSkinTransforms();
        }

        /// <summary>
        /// Moves to the new time and applies the keyframes passed on the way
        /// </summary>
        protected void UpdateBoneTransforms(TimeSpan time, bool relativeToCurrentTime)
        {
            if (m_currentClip == null)
            {
                throw new InvalidOperationException("AnimationPlayer.Update was called before StartClip.");
            }

            TimeSpan duration = m_currentClip.Duration;

            if (relativeToCurrentTime)
            {
                time += m_currentTime;
            }

            // A looping clip wraps around; any other clip stops at its end.
            if (time >= duration)
            {
                // For example, a 2 s looping clip at 1.5 s advanced by 1 s wraps to 0.5 s. A
                // zero-length clip is not wrapped, since the modulo would divide by zero ticks.
                if (m_loop && duration > TimeSpan.Zero)
                {
                    time = TimeSpan.FromTicks(time.Ticks % duration.Ticks);
                }
                else
                {
                    time = duration;
                }
            }

            // Only a negative time reaches here; times past the end were wrapped or clamped above.
            if (time < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("time");
            }

            // If the position moved backwards, reset the keyframe index.
            if (time < m_currentTime)
            {
                // Each keyframe sets only its own bone, so going back replays the clip from the
                // bind pose to rebuild the pose.
                m_currentKeyframe = 0;
                m_skinningData.BindPose.CopyTo(m_boneTransforms, 0);
            }

            m_currentTime = time;

            // Read keyframe matrices.
            IList<Keyframe> keyframes = m_currentClip.Keyframes;

            // Keyframes must be sorted by Time; each is applied once, and a bone holds its last
            // keyframe's transform, unblended, until its next keyframe.
            while (m_currentKeyframe < keyframes.Count)
            {
                Keyframe keyframe = keyframes[m_currentKeyframe];

                // Stop when we've read up to the current time position.
                if (keyframe.Time > m_currentTime)
                {
                    break;
                }

                // Use this keyframe.
                m_boneTransforms[keyframe.Bone] = keyframe.Transform;

                m_currentKeyframe++;
            }
        }

        /// <summary>
        /// Computes each bone's world transform from its parent's
        /// </summary>
        protected void UpdateWorldTransforms(Matrix rootTransform)
        {
            for (int bone = 0; bone < m_worldTransforms.Length; bone++)
            {
                // A parent must have a lower index than its children, because its world transform
                // has to be computed earlier in this pass; a negative parent marks a root.
                int parentBone = m_skinningData.SkeletonHierarchy[bone];

                if (parentBone < 0)
                {
                    m_worldTransforms[bone] = m_boneTransforms[bone] * rootTransform;
                }
                else
                {
                    m_worldTransforms[bone] = m_boneTransforms[bone] * m_worldTransforms[parentBone];
                }
            }
        }

        /// <summary>
        /// Computes the skinning transforms from the world transforms
        /// </summary>
        protected void UpdateSkinTransforms()
        {
            for (int bone = 0; bone < m_skinTransforms.Length; bone++)
            {
                // The inverse bind pose takes a vertex from model space into bone space before the
                // bone's world transform places it.
                m_skinTransforms[bone] = m_skinningData.InverseBindPose[bone] * m_worldTransforms[bone];
            }
        }

        /// <summary>
        /// The skinning transforms, one for each bone
        /// </summary>
        public Matrix[] GetSkinTransforms()
        {
            // This is the live array, overwritten on each Update; copy it to keep a pose.
            return m_skinTransforms;
        }

        /// <summary>
        /// The time from the start of the current clip
        /// </summary>
        public TimeSpan CurrentTime
        {
            get { return m_currentTime; }
        }

        /// <summary>
        /// The time from the start of the current clip, divided by its length: 1 once a clip that doesn't loop has ended
        /// </summary>
        public float CurrentTimeNormalized
        {
            get
            {
                if (m_currentClip == null)
                {
                    return 0.0f;
                }
                if (m_currentClip.Duration <= TimeSpan.Zero)
                {
                    return 1.0f;
                }
                // For example, 0.5 s into a 2 s clip gives 0.25. A looping clip wraps before its
                // end, so its value stays below 1.
                return (float)((double)m_currentTime.Ticks / (double)m_currentClip.Duration.Ticks);
            }
        }
    }
}
