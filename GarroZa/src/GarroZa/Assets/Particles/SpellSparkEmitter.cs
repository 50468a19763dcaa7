/*
 * Emits at most four small, fading sparks without looping, each given a mostly horizontal random
 * velocity on top of the base particle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
	public class SpellSparkEmitter : ParticleEmitter
	{
		public SpellSparkEmitter (SpriteSheet spriteSheet, string[] effects) : base(spriteSheet, effects)
		{
			Loop = false;
			MaxParticles = 4;
		}

		public override Particle EmitNext ()
		{
			Particle particle = base.EmitNext();
			particle.Height = .05f;
			particle.Width = .05f;
			particle.Fade = true;
			particle.LifeTime = 5.0f;
			// X and Z are drawn between -10 and 10 and divided by 40 times a value from 3 up. For
			// example, 8 over 120 gives about 0.067, and Y becomes a tiny downward drift.
			particle.Velocity = new Vector3(m_rand.Next(-10, 10), -.001f,m_rand.Next(-10, 10)) / (m_rand.Next(3, 6) * 40);
			return particle;
		}
	}
}
