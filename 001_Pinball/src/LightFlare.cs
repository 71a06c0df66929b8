/*
 * Draws glow sprites as textured squares that follow a position source, tilt toward the camera and
 * fade with an alpha read from another object. Each flare joins a static list through AddFlare.
 * DrawFlares renders the whole list in one effect pass with additive blending and the depth buffer
 * off, then sets the depth and blend state back. The texture, effect and vertex declaration load
 * when the class is first used, so the engine's content and graphics device must be ready by then.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Pinball
{
    public class LightFlare : TexturedPolygon, IAlphaProvider
    {
        static private Texture2D lightFlareTexture = GameEngine.Engine.Content.Load<Texture2D>("Textures\\LightFlare");

        /// <summary>
        /// Only AddFlare writes to this list, and DrawFlares draws every entry on each call.
        /// </summary>
        static private List<LightFlare> flares = new List<LightFlare>();

        static public void AddFlare(LightFlare flare)
        {
            flares.Add(flare);
        }

        static private Effect effect = GameEngine.Engine.Content.Load<Effect>("Shaders\\VanillaTextured");
        static private VertexDeclaration vertexDeclaration = new VertexDeclaration(
                GameEngine.Engine.GraphicsDevice,
                VertexPositionNormalColoredTexture.VertexElements);

        static public void DrawFlares(ref Matrix viewMatrix, ref Matrix projectionMatrix, float cameraAngle)
        {
            // Draw any flares
            GameEngine.Engine.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            GameEngine.Engine.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            // SourceAlpha with One adds colour times alpha onto the scene, so overlapping flares
            // brighten and black texels change nothing.
            GameEngine.Engine.GraphicsDevice.RenderState.DestinationBlend = Blend.One;

            // Blend with whatever is behind this
            GameEngine.Engine.GraphicsDevice.RenderState.DepthBufferEnable = false;

            // Setup our effect
            GameEngine.Engine.GraphicsDevice.VertexDeclaration = vertexDeclaration;

            effect.Parameters["View"].SetValue(viewMatrix);
            effect.Parameters["Projection"].SetValue(projectionMatrix);
            effect.Parameters["Texture"].SetValue(lightFlareTexture);
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            foreach (LightFlare flare in flares)
            {
                effect.Parameters["World"].SetValue(flare.GetWorldMatrix(cameraAngle));
                effect.Parameters["Alpha"].SetValue(flare.Alpha);                
                effect.Parameters["Color"].SetValue(flare.Color.ToVector4());                
                // Parameters changed after Begin reach the device only through CommitChanges, so
                // it is called once for each flare.
                effect.CommitChanges();
                flare.Draw();
            }
            effect.CurrentTechnique.Passes[0].End();
            effect.End();

            // Restore :(
            GameEngine.Engine.GraphicsDevice.RenderState.DepthBufferEnable = true;
            // Depth testing and the SourceAlpha / InverseSourceAlpha blend factors are set back.
            GameEngine.Engine.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            GameEngine.Engine.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;


        }

        private float heightOffset;
        private IAlphaProvider alphaProvider;

        public float Alpha
        {
            // Read on every draw, so the flare follows the provider's current fade, such as a
            // light's Alpha.
            get { return alphaProvider.Alpha; }
        }

        public LightFlare(
            I2DPositionable positionSource, 
            float heightOffset, 
            float radius, 
            Color color, 
            IAlphaProvider alphaProvider)
        {
            // Kept as a reference, so the flare moves with its source.
            this.positionSource = positionSource;
            this.heightOffset = heightOffset;
            this.srcVertices = Util.GenerateSquareVertices(radius * 2);
            texture = lightFlareTexture;            
            this.color = color;
            this.alphaProvider = alphaProvider;

            Init();
        }

        public Matrix GetWorldMatrix(float cameraAngle)
        {
            // Rotates about X by pi/2 minus the camera angle, then moves the square to the source
            // position at heightOffset; a camera angle of pi/2 gives no rotation, and 0 gives a
            // quarter turn.
            return Matrix.CreateRotationX(MathHelper.PiOver2 - cameraAngle) *
                Matrix.CreateTranslation(new Vector3(positionSource.Position, heightOffset));          
        }
    }
}
