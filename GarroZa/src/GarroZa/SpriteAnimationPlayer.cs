namespace GarroZa
{
    /// <summary>
    /// Plays a sprite animation: tells which sprite of the sheet shows now
    /// </summary>
    public class SpriteAnimationPlayer
    {
        #region Variables
        protected SpriteAnimation m_animation;
        protected float m_time;
        protected int m_currentFrame;
        #endregion

        /// <summary>
        /// The animation being played; assigning one plays it from its start
        /// </summary>
        public SpriteAnimation Animation
        {
            get { return m_animation; }
            set
            {
                m_animation = value;
                m_time = 0.0f;
                // Without an animation the frame falls back to 0; otherwise play starts on the
                // animation's own first sprite.
                m_currentFrame = m_animation == null ? 0 : m_animation.FirstFrame;
            }
        }

        /// <summary>
        /// Index of the sprite showing now, counted row by row (0 without an animation)
        /// </summary>
        public int CurrentFrame
        {
            get { return m_currentFrame; }
        }

        /// <summary>
        /// Advances the animation
        /// </summary>
        /// <param name="elapsedTime">The elapsed game time since the last update</param>
        public void Update(float elapsedTime)
        {
            if (m_animation == null)
            {
                return;
            }

            // Both ends count: FirstFrame 4 and LastFrame 7 give 4 frames; at FrameLength 1.5 the
            // length is 6.
            int frameCount = m_animation.LastFrame - m_animation.FirstFrame + 1;
            float length = frameCount * m_animation.FrameLength;

            m_time += elapsedTime;
            if (m_time >= length)
            {
                if (m_animation.Loop)
                {
                    // The overshoot carries over: time 7 with length 6 becomes 1, which is frame
                    // 0.
                    m_time %= length;
                }
                else
                {
                    // Holding at the end makes the division give frameCount, which the clamp below
                    // turns into the last frame.
                    m_time = length;
                }
            }

            int frame = (int)(m_time / m_animation.FrameLength);
            if (frame >= frameCount)
            {
                frame = frameCount - 1;
            }
            m_currentFrame = m_animation.FirstFrame + frame;
        }
    }
}
