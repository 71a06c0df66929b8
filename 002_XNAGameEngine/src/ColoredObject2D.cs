/*
 * Adds a settable color, white by default, to the 2D position record, so a placed object carries a
 * tint along with its name, position and rotation.
 */
namespace XNAGameEngine
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.Storage;

    public class ColoredObject2D : ObjectPosition2D
    {
        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }

        private Color color = Color.White;

        public ColoredObject2D()
        {
        }
    }
}
