/*
 * Keeps the base emitter's timing and motion but shapes each particle as a 0.25-unit square that
 * fades over a lifetime of 10.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Common;

namespace GarroZa
{
	/// <summary>
	/// Splatter emitter.
	/// </summary>
	public class SplatterEmitter : ParticleEmitter
	{
		public SplatterEmitter (SpriteSheet spriteSheet, string[] effects) : base(spriteSheet, effects)
		{
		}

		public override Particle EmitNext ()
		{
			Particle particle = base.EmitNext();
			particle.Height = .25f;
			particle.Width = .25f;
			particle.Fade = true;
			particle.LifeTime = 10.0f;
			return particle;
		}
	}
}
