using System;
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;


namespace GarroZa
{
    /// <summary>
    /// An entity that can be rendered
    /// </summary>
    public class RenderableEntity : Entity, IRenderable
    {
        #region Variables
        /// <summary>
        /// The model being rendered
        /// </summary>
        protected RenderEntry m_RenderEntry;

        /// <summary>
        /// The skinning data for the transforms and animations of the model
        /// </summary>
        protected SkinningData m_SkinningData;
        /// <summary>
        /// The animation player for playing animations
        /// </summary>
        protected AnimationPlayer m_AnimationPlayer;
        /// <summary>
        /// The current animation clip being played
        /// </summary>
        protected AnimationClip m_CurrentClip;
        /// <summary>
        /// The name of the current animation being played
        /// </summary>
        protected string m_CurrentClipName;
        /// <summary>
        /// If the current animation is looping
        /// </summary>
        protected bool m_Looping = true;
        /// <summary>
        /// If the current animation is paused
        /// </summary>
        protected bool m_AnimationPaused;

        /// <summary>
        /// If entity is currently visible
        /// </summary>
        protected bool m_Visible = true;
        #endregion

        /// <summary>
        /// The name of this entity
        /// </summary>
        /// <returns>The name of this entity</returns>
        public override string GetName()
        {
            return "RenderableEntity";
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="Models">The models the compound entity is, with the first one being
        /// The parent model.</param>
        /// <param name="textures">The textures of the entity</param>
        /// <param name="effects">The effects of the entity</param>
        public RenderableEntity(Model[] Models, Texture[] textures, string[] effects)
        {
            // The entry holds the same Models array passed in, so later changes to that array show
            // up in rendering.
            m_RenderEntry = new RenderEntry(Models, textures, effects);

            string markerBoundingSphere = "BoundingSphere";
            string markerBoundingMin = "BoundingBoxMin";
            string markerBoundingMax = "BoundingBoxMax";

            Vector3 average = Vector3.Zero;
            int count = 0;
            // If no model carries bounding markers, these defaults become the box: (0, 0, 0) to
            // (1, 1, 1).
            Vector3 max = Vector3.One;
            Vector3 min = Vector3.Zero;

            // Models must not be null and must hold no null model; either makes this loop throw.
            foreach(Model model in Models)
            { 
                // Compound entities need to get their skinnign data from the first model.
                if (model.Tag != null)
                {
                    Dictionary<string, Vector4> markers = null;
                    if (model.Tag is Dictionary<string, Vector4>)
                    {
                        markers = (Dictionary<string, Vector4>)model.Tag;
                    }
                    else if (model.Tag is SkinningData)
                    {
                        // Each skinned model replaces the skinning data and animation player, so
                        // with several skinned models the last one in the array is the one
                        // animated.
                        SkinningData = (SkinningData)model.Tag;
                        markers = SkinningData.Markers;
                        m_AnimationPlayer = new AnimationPlayer(SkinningData);
                    }
                    if (markers != null)
                    {
                        foreach (string markerName in markers.Keys)
                        {
                            // Later models overwrite markers of the same name, so the reads below
                            // see the current model's bounding markers when it defines them.
                            Markers[Handle.GetHandle(markerName)] = markers[markerName];
                        }

                        // Get bounding sphere
                        Vector4 marker = Markers[Handle.GetHandle(markerBoundingSphere)];
                        // The sphere marker packs the center in X, Y and Z and the radius in W.
                        CollisionSphere sphere = new CollisionSphere(new Vector3(marker.X, marker.Y, marker.Z), marker.W);
                        if (count > 0)
                        {
                            // A compound entity's sphere holds the spheres of all its models:
                            // it spans both spheres along the line through their centers
                            float distance = Vector3.Distance(m_boundingSphere.Center, sphere.Center);
                            float low = Math.Min(-m_boundingSphere.Radius, distance - sphere.Radius);
                            float high = Math.Max(m_boundingSphere.Radius, distance + sphere.Radius);
                            Vector3 toSphere = distance > 0 ? (sphere.Center - m_boundingSphere.Center) / distance : Vector3.Zero;
                            // Example: a sphere at the origin with radius 1 and a new one at (4,
                            // 0, 0) with radius 1 give distance 4, low -1 and high 5, so the
                            // result is centered at (2, 0, 0) with radius 3. Concentric spheres
                            // keep the center and take the larger radius, and the distance check
                            // avoids dividing by zero.
                            m_boundingSphere = new CollisionSphere(m_boundingSphere.Center + toSphere * ((low + high) * 0.5f), (high - low) * 0.5f);
                        }
                        else
                        {
                            m_boundingSphere = new CollisionSphere(sphere);
                        }

                        average += sphere.Center;
                        ++count;

                        if (sphere.Center.X + sphere.Radius > m_boundBox.Max.X)
                        {
                            max.X = sphere.Center.X + sphere.Radius;
                        }
                        if (sphere.Center.Y + sphere.Radius > m_boundBox.Max.Y)
                        {
                            max.Y = sphere.Center.Y + sphere.Radius;
                        }
                        if (sphere.Center.Z + sphere.Radius > m_boundBox.Max.Z)
                        {
                            max.Z = sphere.Center.Z + sphere.Radius;
                        }
                        if (sphere.Center.X - sphere.Radius < m_boundBox.Min.X)
                        {
                            min.X = sphere.Center.X - sphere.Radius;
                        }
                        if (sphere.Center.Y - sphere.Radius < m_boundBox.Min.Y)
                        {
                            min.Y = sphere.Center.Y - sphere.Radius;
                        }
                        if (sphere.Center.Z - sphere.Radius < m_boundBox.Min.Z)
                        {
                            min.Z = sphere.Center.Z - sphere.Radius;
                        }

                        // Get bounding box
                        marker = Markers[Handle.GetHandle(markerBoundingMin)];
                        // count was already raised above, so the Set below merges with m_boundBox
                        // only from the second model with markers onward; the first one replaces
                        // the starting box outright.
                        min = new Vector3(marker.X, marker.Y, marker.Z);
                        marker = Markers[Handle.GetHandle(markerBoundingMax)];
                        max = new Vector3(marker.X, marker.Y, marker.Z);

                        // A compound entity's box holds the boxes of all its models
                        m_boundBox.Set(count > 1 ? new Vector3[] { min, max, m_boundBox.Min, m_boundBox.Max } : new Vector3[] { min, max });
                        // Copied back because the assignments after the loop overwrite m_boundBox
                        // with min and max.
                        min = m_boundBox.Min;
                        max = m_boundBox.Max;
                    }
                }
            }
            m_boundBox.Max = max;
            m_boundBox.Min = min;
        }

        /// <summary>
        /// Sets an animation
        /// </summary>
        /// <param name="animation">The name of the animation</param>
        /// <param name="loop">If the animation should loop</param>
        public void SetAnimation(string animation, bool loop)
        {
            // Without skinning data this call does nothing, leaving the current clip, name and
            // looping flag unchanged.
            if (SkinningData != null && m_AnimationPlayer != null)
            {
                m_CurrentClip = SkinningData.AnimationClips[animation];
                m_AnimationPlayer.StartClip(m_CurrentClip, loop);
                // Starting a clip always clears a pause.
                m_AnimationPaused = false;
                m_CurrentClipName = animation;
                m_Looping = loop;
            }
        }

        /// <summary>
        /// Pauses the animation
        /// </summary>
        public void PauseAnimation()
        {
            // Before any clip has been set, pausing and resuming have no effect.
            if (SkinningData != null && m_AnimationPlayer != null && m_CurrentClip != null)
            {
                m_AnimationPaused = true;
            }
        }

        /// <summary>
        /// Resumes the animation
        /// </summary>
        public void ResumeAnimation()
        {
            if (SkinningData != null && m_AnimationPlayer != null && m_CurrentClip != null)
            {
                m_AnimationPaused = false;
            }
        }

        /// <summary>
        /// Retrieve the current time of the animation in seconds
        /// </summary>
        /// <returns>The current animation time</returns>
        public float GetCurrentAnimationTime()
        {
            if (SkinningData != null && m_AnimationPlayer != null && m_CurrentClip != null)
            {
                // Milliseconds divided by 1000 give seconds: 1500 ms reads as 1.5.
                return ((float)m_AnimationPlayer.CurrentTime.TotalMilliseconds) / 1000.0f;
            }
            return 0;
        }

        /// <summary>
        /// Retrieve the current time of the animation normalized [0,1] by the length of the entire animation.
        /// </summary>
        /// <returns>The current normalised animation time</returns>
        public float GetCurrentAnimationTimeNormalized()
        {
            if (SkinningData != null && m_AnimationPlayer != null && m_CurrentClip != null)
            {
                return (m_AnimationPlayer.CurrentTimeNormalized);
            }
            return 0;
        }

        /// <summary>
        /// Draws this entity
        /// </summary>
        /// <param name="elapsedTime">The elapsed time since the last update</param>
        /// <returns>The renderentry containing all the rendering information</returns>
        public virtual RenderEntry Render(float elapsedTime)
        {
            // Check to see if not visible to determine not to render.
            if (!Visible)
            {
                // Hidden entities also skip the animation update below, so their clips do not
                // advance while invisible.
                return null;
            }

            // Compound entities can be represented in multiple entities so initialize it based on that number.
            Matrix[] transforms = new Matrix[m_RenderEntry.Models == null || m_RenderEntry.Models.Length == 0 ? 1 : 
                m_RenderEntry.Models.Length];

            // Assign the transforms
            for (int i = 0; i < transforms.Length; ++i)
            {
                // Every model of a compound entity gets the same world matrix. With XNA's row
                // vectors, scale applies first, then rotation, orientation and finally the
                // translation to Position.
                transforms[i] = Scale * Rotation * Orientation * Matrix.CreateTranslation(Position);
            }
            // A new array each frame, so an array handed out by an earlier Render is not changed.
            m_RenderEntry.Transforms = transforms ;

            m_RenderEntry.Scale = Scale;
            m_RenderEntry.Rotation = Rotation;
            m_RenderEntry.Orientation = Orientation;


            // Update skinning transforms if have skinning data.
            if (SkinningData != null && m_AnimationPlayer != null && m_CurrentClip != null && !m_AnimationPaused)
            {
                // Seconds become ticks, so 0.016 s is 160,000 ticks. The count is cast to int, so
                // elapsedTime has to stay below about 214.7 seconds (int.MaxValue ticks).
                m_AnimationPlayer.Update(new TimeSpan((int)(elapsedTime * TimeSpan.TicksPerSecond)), true, Matrix.Identity);
                m_RenderEntry.SkinningTransforms = m_AnimationPlayer.GetSkinTransforms();
            }

            // Copied on every call so the entry follows the entity's current bounds.
            m_RenderEntry.BoundingBox = BoundingBox;
            m_RenderEntry.TransformedBoundingBox = TransformedBoundingBox;
            m_RenderEntry.BoundingSphere = BoundingSphere;
            m_RenderEntry.TransformedBoundingSphere = TransformedBoundingSphere;

            // The same instance comes back on every call, so a caller that keeps it sees it change
            // on the next Render.
            return m_RenderEntry;
        }

        /// <summary>
        /// The RenderEntry for this IRenderable
        /// </summary>
        public RenderEntry RenderEntry
        {
            get { return m_RenderEntry; }
            set { m_RenderEntry = value; }
        }

        /// <summary>
        /// True and false for when this object is visible to the scene or not.
        /// </summary>
        public bool Visible
        {
            get { return m_Visible; }
            set { m_Visible = value; }
        }

        /// <summary>
        /// The skinning data
        /// </summary>
        public SkinningData SkinningData
        {
            get { return m_SkinningData; }
            set { m_SkinningData = value; }
        }

        /// <summary>
        /// If the animation is paused.
        /// </summary>
        public bool IsAnimationPaused
        {
            get { return m_AnimationPaused; }
        }

        /// <summary>
        /// The current animation that is being played
        /// </summary>
        public string CurrentAnimation
        {
            get { return m_CurrentClipName; }
        }

        /// <summary>
        /// If the animation is looping
        /// </summary>
        public bool Looping
        {
            get { return m_Looping; }
        }
    }
}
