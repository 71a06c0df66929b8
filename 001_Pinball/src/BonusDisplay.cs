/*
 * Drives a bonus panel made of textured lights. PreRender lays out three banks: nine tens, five
 * hundreds and five multipliers. Update and AddDrawablesToScene pass the frame time and the scene
 * on to every light, and UpdateBonus and UpdateMultiplier switch lights on or off from a value.
 * PreRender must run before UpdateBonus or UpdateMultiplier, because both index the lists directly
 * and would throw while the lists are empty.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;


namespace Pinball
{
    public class BonusDisplay
    {
        public static readonly int TextureWidth = 96;
        public static readonly int TextureHeight = 64;
        /// <summary>
        /// RenderWidth and RenderHeight are computed once from Scale when the class is initialized,
        /// so assigning Scale later does not resize lights. With the defaults they are 96 * 0.065 =
        /// 6.24 and 64 * 0.065 = 4.16.
        /// </summary>
        public static float Scale = 0.065f;
        public static float RenderWidth = TextureWidth * Scale;
        public static float RenderHeight = TextureHeight * Scale;

        private List<BonusNumberDisplay> tens = new List<BonusNumberDisplay>();
        private List<BonusNumberDisplay> hundreds = new List<BonusNumberDisplay>();
        private List<BonusMultiplierDisplay> multipliers = new List<BonusMultiplierDisplay>();

        public void PreRender()
        {
            float angle = -MathHelper.ToRadians(10);
            Vector2 rotUnitVector = Util.GetAngleUnitVector(angle);
            // Neighbouring lights sit 1.2 light-heights apart, about 4.99 units, which leaves a
            // small gap between them.
            Vector2 offsetUnitVector = rotUnitVector * RenderHeight * 1.20f;
            Vector2 offset = new Vector2(-12, 0);
            // The tens bank starts at (-12, 0) and runs along a line tilted by -10 degrees, with
            // labels from 10 to 90.
            for (int i = 0; i < 9; i++)
            {
                tens.Add(new BonusNumberDisplay(offset,
                    -angle,                 (i + 1).ToString() + "0",
                    50, Color.TransparentBlack, PinballGame.Instance.SquareOutlineGreen));
                offset += offsetUnitVector;
            }

            // The hundreds bank starts at (10, 0) and tilts the other way, by 12 degrees, with
            // labels from 100 to 500.
            angle = MathHelper.ToRadians(12);
            rotUnitVector = Util.GetAngleUnitVector(angle);
            offsetUnitVector = rotUnitVector * RenderHeight * 1.20f;
            offset = new Vector2(10, 0);
            for (int i = 0; i < 5; i++)
            {
                hundreds.Add(new BonusNumberDisplay(offset,
                    -angle, (i + 1).ToString() + "00",
                    50, Color.TransparentBlack, PinballGame.Instance.SquareOutlineGreen));
                offset += offsetUnitVector;
            }

            // Multiplier lights stack straight along the Y axis from (0, 10), with the same
            // spacing and no rotation.
            offsetUnitVector = new Vector2(0, RenderHeight * 1.2f);
            offset = new Vector2(0, 10);
            for (int i = 0; i < 5; i++)
            {
                multipliers.Add(new BonusMultiplierDisplay(offset,
                    0, (i + 1).ToString() + "0X",
                    45, Color.TransparentBlack, PinballGame.Instance.CircleOutlineBlue));
                offset += offsetUnitVector;
            }
        }

        public void Update(float msElapsed)
        {
            foreach (BonusNumberDisplay t in tens)
            {
                t.Light.Update(msElapsed);
            }

            foreach (BonusNumberDisplay h in hundreds)
            {
                h.Light.Update(msElapsed);
            }

            foreach (BonusMultiplierDisplay m in multipliers)
            {
                m.Light.Update(msElapsed);
            }
        }

        public void AddDrawablesToScene(Scene scene)
        {
            foreach (BonusNumberDisplay t in tens)
            {
                t.Light.AddDrawablesToScene(scene);
            }

            foreach (BonusNumberDisplay h in hundreds)
            {
                h.Light.AddDrawablesToScene(scene);
            }

            foreach (BonusMultiplierDisplay m in multipliers)
            {
                m.Light.AddDrawablesToScene(scene);
            }
        }

        /// <summary>
        /// Lights as many tens and hundreds lights as the value's last two digits call for and
        /// turns the rest off. For bonus 370, numTens is 7 and numHundreds is 3. Any bonus of 500
        /// or more lights all five hundreds, and a negative bonus turns every light off.
        /// </summary>
        public void UpdateBonus(int bonus)
        {
            int numTens = ((bonus % 100) / 10);
            int numHundreds = (bonus / 100);

            for (int i = 0; i < 9; i++)
            {
                if (i < numTens)
                {
                    tens[i].Light.Trigger();
                }
                else
                {
                    tens[i].Light.DeTrigger();
                }
            }

            for (int i = 0; i < 5; i++)
            {
                if (i < numHundreds)
                {
                    hundreds[i].Light.Trigger();
                }
                else
                {
                    hundreds[i].Light.DeTrigger();
                }
            }
        }

        /// <summary>
        /// Lights the first multiplier lights up to the given count and turns the rest off. With 3,
        /// the first three are lit; 0 or less clears them all, and anything above 5 lights all
        /// five.
        /// </summary>
        public void UpdateMultiplier(int multiplier)
        {
            for (int i = 0; i < 5; i++)
            {
                if (i < multiplier)
                {
                    multipliers[i].Light.Trigger();
                }
                else
                {
                    multipliers[i].Light.DeTrigger();
                }
            }
        }
    }

    public class BonusNumberDisplay
    {
        /// <summary>
        /// The renderer is kept after construction so that RenderText can redraw the label later.
        /// </summary>
        private TextTextureRenderer textRenderer;
        private TexturedLight light;

        public TexturedLight Light
        {
            get { return light; }
        }

        public BonusNumberDisplay(Vector2 position, float rotation, string text, float textHeight,
            Color backgroundColor, Texture2D backgroundTexture)
        {
            textRenderer = new TextTextureRenderer(BonusDisplay.TextureWidth, BonusDisplay.TextureHeight);
            textRenderer.RenderText(text, GameEngine.Engine.StandardFont,
                textHeight, Color.White, backgroundColor, backgroundTexture, Color.White);

            // The light is sized in world units from BonusDisplay's render size rather than the
            // texture's pixel size.
            light = new TexturedLight(BonusDisplay.RenderWidth, BonusDisplay.RenderHeight, Util.GetScaledColor(Color.White, 0.99f), text,
                textRenderer.GetTexture());
            light.Position = position;
            light.Rotation = rotation;
        }

        public void RenderText(string text, float textHeight,
            Color backgroundColor, Texture2D backgroundTexture)
        {
            textRenderer.RenderText(text, GameEngine.Engine.StandardFont,
                textHeight, Color.White, backgroundColor, backgroundTexture, Color.White);
        }
    }
}
