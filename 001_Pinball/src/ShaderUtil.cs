using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pinball
{
    public class ShaderUtil
    {
        // Temporary storage used by SetBlurEffectParameters.
        static float[] sampleWeights = new float[15];
        /// <summary>
        /// Fixed at 15, so the effect's SampleWeights array must not hold more than 15 elements.
        /// </summary>
        static Vector2[] sampleOffsets = new Vector2[15];

        public static void DrawFullscreenQuad(SpriteBatch spriteBatch, GraphicsDevice graphicsDevice,
                                       Texture2D texture, Color color,
                                       RenderTarget2D renderTarget,
                                       Effect effect)
        {
            // Leaves the device drawing to the back buffer afterwards, whatever target was bound
            // before.
            graphicsDevice.SetRenderTarget(0, renderTarget);
            DrawQuad(spriteBatch, texture, color, renderTarget.Width, renderTarget.Height, effect);
            graphicsDevice.SetRenderTarget(0, (RenderTarget2D)null);
        }

        public static void DrawQuad(SpriteBatch spriteBatch, Texture2D texture, Color color, int width, int height, Effect effect)
        {
            // Immediate mode draws inside the effect pass begun below so the custom pixel shader
            // applies; SaveState restores device state.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend,
                              SpriteSortMode.Immediate,
                              SaveStateMode.SaveState);

            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();

            // Draw the quad.
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), color);

            // The batch is ended before the pass so the quad is drawn while the effect is active.
            spriteBatch.End();

            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }

        /// <summary>
        /// Computes sample weightings and texture coordinate offsets
        /// for one pass of a separable gaussian blur filter.
        /// </summary>
        public static void SetBlurEffectParameters(Effect gaussianBlurEffect, float dx, float dy, float blurAmount)
        {
            // Look up the sample weight and offset effect parameters.
            EffectParameter weightsParameter, offsetsParameter;

            weightsParameter = gaussianBlurEffect.Parameters["SampleWeights"];
            offsetsParameter = gaussianBlurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            int sampleCount = weightsParameter.Elements.Count;

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0, blurAmount);
            // Slot 0 is the center tap; odd slots get positive offsets and even slots the matching
            // negative ones.
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1, blurAmount);

                // With 15 samples, i runs from 0 to 6 and fills slots 1 to 14 in pairs.
                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nearly halfway between two texels.
                float sampleOffset = i * 2 + 1.5f;

                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                // Every slot of the 15 is normalized, even ones beyond sampleCount left from
                // earlier calls.
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new weighting values.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }

        /// <summary>
        /// Evaluates a single point on the gaussian falloff curve.
        /// Used for setting up the blur filter weightings.
        /// </summary>
        public static float ComputeGaussian(float n, float theta)
        {
            // The leading factor uses sqrt(2πθ), not θ·sqrt(2π); it cancels out after
            // normalization anyway.
            return (float)(1.0 / Math.Sqrt(2 * Math.PI * theta) * Math.Exp(-(n * n) / (2 * theta * theta)));
        }

        /// <summary>
        /// Makes a square texture of random RGB texels; a new unseeded Random gives different noise
        /// each call.
        /// </summary>
        public static Texture2D CreateStaticMap(GraphicsDevice graphicsDevice, int resolution)
        {
            Random random = new Random();
            Color[] randomValues = new Color[resolution * resolution];
            for (int x = 0; x < resolution; x++)
            {
                for (int y = 0; y < resolution; y++)
                {
                    // Row-major indexing: y selects the row and x the column.
                    randomValues[x + y * resolution] = new Color(new Vector3((float)random.NextDouble(), (float)random.NextDouble(), (float)random.NextDouble()));
                }
            }

            Texture2D staticMap = new Texture2D(graphicsDevice, resolution, resolution, 1, TextureUsage.None, SurfaceFormat.Color);
            staticMap.SetData(randomValues);

            return staticMap;
        }
    }
}
