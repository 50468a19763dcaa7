/*
 * Maps an entity name to a concrete game entity by testing the lowercased name against a fixed
 * chain of checks and returning the first match. Names that match nothing become Decor. Some
 * checks are substring tests and others are exact matches, so the order of the chain decides which
 * type wins when a name fits more than one. The file also declares PlayerInfo, a small value
 * record of activity, score and an AI flag.
 */
using System;
using System.Linq;
using BRARATIA;
using GarroZa;
using Microsoft.Xna.Framework;
using Common;
using Microsoft.Xna.Framework.Graphics;

namespace BRARATIA
{
    /// <summary>
    /// Plain value type, so copies are independent and the default has Active and AI false and
    /// Score zero.
    /// </summary>
    public struct PlayerInfo
    {
        public bool Active;
        public int Score;
        public bool AI;
    }

    public class BRARATIAEntityFactory : EntityFactory
    {
        /// <summary>
        /// Model-based entities receive models, textures and effects, while particle types receive
        /// only the sprite sheet and effects.
        /// </summary>
        public override Entity CreateEntity(string entityName, Model[] models, Texture[] textures, string[] effects, SpriteSheet spriteSheet)
        {
            Entity e = null;

            // Substring checks accept any name containing the key, so something like
            // "bigdicealien" still yields a DiceAlien, and an earlier branch takes precedence over
            // a later one.
            if (entityName.ToLower().Contains("dicealien"))
            {
                e = new DiceAlien(models, textures, effects);
            }
            else if (entityName.ToLower().Contains("beamalien"))
            {
                e = new BeamAlien(models, textures, effects);
            }
            else if (entityName.ToLower().Contains("trafficalien"))
            {
                e = new TrafficAlien(models, textures, effects);
            }
            else if (entityName.ToLower() == "dicehuman")
            {
                e = new DiceHuman(models, textures, effects);
            }
            else if (entityName.ToLower() == "beamhuman")
            {
                e = new BeamHuman(models, textures, effects);
            }
            else if (entityName.ToLower() == "beamcow")
            {
                e = new BeamCow(models, textures, effects);
            }
            else if (entityName.ToLower().Contains("car"))
            {
                e = new TrafficVehicle(models, textures, effects);
            }
            else if (entityName.ToLower() == "grass")
            {
                e = new LevelFloor(models, textures, effects);
            }
            else if (entityName.ToLower() == "beam")
            {
                e = new Beam(models, textures, effects);
            }
            else if (entityName.ToLower().Contains("sprite"))
            {
                e = new Particle(spriteSheet, effects);
            }
            else if (entityName.ToLower().Contains("beamsprite"))
            {
                e = new Particle(spriteSheet, effects);
            }
            else if (entityName.ToLower().Contains("smoke"))
            {
                e = new SmokeTrail(spriteSheet, effects);
            }
            else
            {
                // Fallback for every unrecognised name, including empty ones.
                e = new Decor(models, textures, effects);
            }

            return e;
        }
    }
}
