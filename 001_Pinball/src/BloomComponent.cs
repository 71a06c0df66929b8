using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;

namespace Pinball
{
    public class BloomComponent : DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        Effect bloomExtractEffect;
        Effect bloomCombineEffect;
        Effect gaussianBlurEffect;
        ResolveTexture2D resolveTarget;
        RenderTarget2D renderTarget1;
        RenderTarget2D renderTarget2;

        public BloomSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }
        /// <summary>
        /// Defaults to the first preset until Settings is assigned.
        /// </summary>
        BloomSettings settings = BloomSettings.PresetSettings[0];

        public BloomComponent(Game game)
            : base(game)
        {
            if (game == null)
                throw new ArgumentNullException("game");
        }

        protected override void LoadContent()
        {
            // Look up all the resources we will need for post-processing.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            bloomExtractEffect = Game.Content.Load<Effect>(@"Shaders\BloomExtract");
            bloomCombineEffect = Game.Content.Load<Effect>(@"Shaders\BloomCombine");
            gaussianBlurEffect = Game.Content.Load<Effect>(@"Shaders\GaussianBlur");

            // Create a texture for reading back the backbuffer contents.
            PresentationParameters pp = GraphicsDevice.PresentationParameters;

            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;

            // Full-size copy of the back buffer; it must match the back buffer's size and format
            // to resolve into it.
            resolveTarget = new ResolveTexture2D(GraphicsDevice,
                                                            width, height, 1,
                                                            format);

            // Bloom passes run at half resolution: a 1280×720 back buffer gives 640×360 targets,
            // which is cheaper and adds blur.
            width /= 2;
            height /= 2;

            // The targets copy the device's multisample settings so they are compatible with its
            // depth buffer.
            renderTarget1 = new RenderTarget2D(GraphicsDevice,
                                                            width, height, 1,
                                                            format,
                                                            GraphicsDevice.DepthStencilBuffer.MultiSampleType,
                                                            GraphicsDevice.PresentationParameters.MultiSampleQuality);
            renderTarget2 = new RenderTarget2D(GraphicsDevice,
                                                            width, height, 1,
                                                            format,
                                                            GraphicsDevice.DepthStencilBuffer.MultiSampleType,
                                                            GraphicsDevice.PresentationParameters.MultiSampleQuality);
        }

        protected override void UnloadContent()
        {
            // The sprite batch and the textures are released here; the effects are owned by the
            // content pipeline.
            spriteBatch.Dispose();
            resolveTarget.Dispose();
            renderTarget1.Dispose();
            renderTarget2.Dispose();
        }

        public override void Draw(GameTime gameTime)
        {
            // Resolve the scene into a texture, so we can
            // use it as input data for the bloom processing.
            GraphicsDevice.ResolveBackBuffer(resolveTarget);

            // Pass 1: draw the resolveTarget image into renderTarget1, using a
            // shader that extracts only the brightest parts of the image.
            bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                Settings.BloomThreshold);

            ShaderUtil.DrawFullscreenQuad(spriteBatch,
                                 GraphicsDevice, resolveTarget,
                                 Color.White,
                                 renderTarget1,
                                 bloomExtractEffect);

            // Pass 2: draw from renderTarget1 into renderTarget2,
            // using a shader to apply a horizontal gaussian blur filter.
            ShaderUtil.SetBlurEffectParameters(gaussianBlurEffect,
                                      1.0f / renderTarget1.Width, 0,
                                      settings.BlurAmount);

            // Ping-pongs between the two targets; a pass cannot read and write the same target.
            ShaderUtil.DrawFullscreenQuad(spriteBatch,
                                 GraphicsDevice, renderTarget1.GetTexture(),
                                 Color.White,
                                 renderTarget2,
                                 gaussianBlurEffect);

            // Pass 3: draw from renderTarget2 back into renderTarget1,
            // using a shader to apply a vertical gaussian blur filter.
            ShaderUtil.SetBlurEffectParameters(gaussianBlurEffect,
                                      0, 1.0f / renderTarget1.Height,
                                      settings.BlurAmount);

            ShaderUtil.DrawFullscreenQuad(spriteBatch,
                                 GraphicsDevice, renderTarget2.GetTexture(),
                                 Color.White,
                                 renderTarget1,
                                 gaussianBlurEffect);

            // Pass 4: draw both renderTarget1 and the original scene
            // image back into the main backbuffer, using a shader that
            // combines them to produce the final bloomed result.
            GraphicsDevice.SetRenderTarget(0, (RenderTarget2D)null);

            EffectParameterCollection parameters = bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);

            // The combine shader reads the original scene from sampler 1 while the blurred bloom
            // is drawn on sampler 0.
            GraphicsDevice.Textures[1] = resolveTarget;

            Viewport viewport = GraphicsDevice.Viewport;

            // Drawn at viewport size, so the half-size bloom texture is scaled back up to full
            // screen.
            ShaderUtil.DrawQuad(spriteBatch,
                       renderTarget1.GetTexture(), Color.White,
                       viewport.Width, viewport.Height,
                       bloomCombineEffect);
        }
    }

}
