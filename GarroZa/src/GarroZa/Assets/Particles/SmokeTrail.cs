/*
 * Reuses the explosion particle but emits up to 50 of them on a repeating 2 interval, each placed
 * exactly at the emitter, fixed at 0.7 units and lasting 4.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
	public class SmokeTrail : ExplosionEmitter
	{
		public SmokeTrail (SpriteSheet spriteSheet, string[] effects) : base(spriteSheet, effects)
		{
			Loop = true;
			Interval = 2.0f;
			DeactivateWhenEmpty = false;
			
			MaxParticles = 50;
		}
		
		public override Particle EmitNext ()
		{
			Particle particle = base.EmitNext();
			// Overrides the random scatter and size drawn by the base method, while the base zero
			// velocity is kept.
			particle.Position = Position;
			particle.Width = .7f;
			particle.Height = .7f;
			particle.LifeTime = 4.0f;
			return particle;
		}
	}
}
