/*
 * Turns the explosion emitter into a looping column of at most four particles, one every 5 units
 * of interval, each starting at the emitter and drifting upward.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
	public class Plume : ExplosionEmitter
	{
		public Plume (SpriteSheet spriteSheet, string[] effects) : base(spriteSheet, effects)
		{
			MaxParticles = 4;
			Interval = 5.0f;
			Loop = true;
			DeactivateWhenEmpty = false;
		}
		
		public override Particle EmitNext ()
		{
			Particle particle = base.EmitNext();
			// Replaces the base scatter offset and the base zero velocity.
			particle.Position = Position;
			particle.LifeTime = 10.0f;
			particle.Velocity = Vector3.Up * .18f;

			return particle;
		}
	}
}
