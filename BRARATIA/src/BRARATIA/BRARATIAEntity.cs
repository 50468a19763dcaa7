/*
 * Common base for the game's entities; it adds nothing and passes models, textures and effects
 * straight to RenderableEntity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GarroZa;

namespace BRARATIA
{
    public class BRARATIAEntity : RenderableEntity
    {
        public BRARATIAEntity(Model[] Models, Texture[] textures, string[] effects) : base(Models, textures, effects)
        {

        }
    }
}
