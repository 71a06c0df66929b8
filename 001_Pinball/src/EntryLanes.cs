/*
 * Builds the top lanes: four posts that split three lanes, each lane holding a rollover and an
 * indicator light. Rolling over a lane adds score, bonus and a sound, and callers can shift the
 * lit pattern with RotateLightsLeft and RotateLightsRight. Update checks the three lights each
 * frame, and once all are lit it plays the reward, raises the multiplier and turns them off.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;
using Box2D.XNA;

namespace Pinball
{
    #region EntryLanes Class

    /// <summary>
    /// Represents 4 vertical lanes at the top of the table with 3 ball light indicators below it
    /// </summary>
    public class EntryLanes
    {
        private List<DrawablePolygonBody> laneDividers = new List<DrawablePolygonBody>();
        private List<VerticalRollOver> rollOvers = new List<VerticalRollOver>();
        private List<TexturedLight> lights = new List<TexturedLight>();

        public EntryLanes(Vector2 centerPosition)
        {
            float laneWidth = 7;

            float circleHeight = 4;
            float circleRadius = 1.5f;

            // Starting 1.5 lane widths left of centre puts the four posts at X offsets -10.5,
            // -3.5, 3.5 and 10.5, symmetric about centerPosition.
            Vector2 position = new Vector2(centerPosition.X - 1.5f * laneWidth, centerPosition.Y);
            for (int i = 0; i < 4; i++)
            {
                CirclePolygonModel dividerModel = new CirclePolygonModel();
                // Each post is made from two circles of radius 1.5, four units above and below its
                // centre.
                dividerModel.AddCircles(new Circle[]{ new Circle(new Vector2(0, -circleHeight), circleRadius),
                    new Circle(new Vector2(0, circleHeight), circleRadius)},
                    new SceneModelParameters()
                    {
                        Color = new Color(Util.GetScaledColor(Color.Green, .7f), .8f),
                        Extrusion = 2
                    }, new SceneModelParameters()
                    {
                        Color = new Color(Util.GetScaledColor(Color.Green, .7f), .8f),
                        Extrusion = 2.1f
                    });

                DrawablePolygonBody divider = new DrawablePolygonBody(dividerModel, 0, true);
                divider.Position = position;
                divider.SetFrictionCoefficient(0f);
                divider.Activate();
                laneDividers.Add(divider);

                // Only the first three posts get a lane to their right; the fourth post closes the
                // last lane.
                if (i < 3)
                {
                    // Half a lane right of the current post is the lane centre, so the rollovers
                    // sit at X offsets -7, 0 and 7.
                    Vector2 lightPosition = new Vector2(position.X + laneWidth / 2, position.Y);

                    // Add the Light
                    TexturedLight newLight = new TexturedLight(2.5f, Color.White, "EntryLaneLightTexture", PinballGame.Instance.CircleOutlineGreen);
                    // The light sits 14 units above the rollover in Y (circleHeight 4 plus 10).
                    newLight.Position = new Vector2(lightPosition.X, lightPosition.Y + circleHeight + 10);
                    newLight.Activate();
                    lights.Add(newLight);

                    // Add the LightFlare
                    LightFlare flare = new LightFlare(newLight, 1.0f, 3.0f, new Color(Util.GetColorScaledToWhite(Color.Green, .25f), .3f), newLight);
                    LightFlare.AddFlare(flare);

                    VerticalRollOver rollOver = new VerticalRollOver();
                    rollOver.Position = lightPosition;
                    rollOver.Activate();
                    rollOver.Target = newLight;
                    // rollOver is declared inside the loop body, so each delegate captures its own
                    // rollover and plays the sound at that lane.
                    rollOver.TriggerAction = delegate(PolygonBody b)
                    {
                        PinballGame.Instance.AddScore(PinballScore.EntryLaneRollover);
                        PinballGame.Instance.AddBonus(10);
                        GameEngine.Engine.SoundManager.PlaySound("Guiro", rollOver.Position);
                    };

                    rollOvers.Add(rollOver);
                }

                position.X += laneWidth;
            }
        }

        public void RotateLightsLeft()
        {
            // Shifts the pattern one lane left with wrap-around: light 0 takes light 1's state, 1
            // takes 2's, and 2 takes the saved old state of 0, so on-off-off becomes off-off-on.
            // The first state is saved because light 0 is overwritten before light 2 needs it.
            bool firstLit = lights[0].Lit;
            if (lights[1].Lit)
            {
                lights[0].Trigger(false);
            }
            else
            {
                lights[0].DeTrigger();
            }

            if (lights[2].Lit)
            {
                lights[1].Trigger(false);
            }
            else
            {
                lights[1].DeTrigger();
            }

            if (firstLit)
            {
                lights[2].Trigger(false);
            }
            else
            {
                lights[2].DeTrigger();
            }
        }

        public void RotateLightsRight()
        {
            // Mirror of RotateLightsLeft: 2 takes 1, 1 takes 0, and 0 takes the saved old state of
            // 2, so on-off-off becomes off-on-off; writing from the far end means each read still
            // sees the old value.
            bool lastLit = lights[2].Lit;
            if (lights[1].Lit)
            {
                lights[2].Trigger(false);
            }
            else
            {
                lights[2].DeTrigger();
            }

            if (lights[0].Lit)
            {
                lights[1].Trigger(false);
            }
            else
            {
                lights[1].DeTrigger();
            }

            if (lastLit)
            {
                lights[0].Trigger(false);
            }
            else
            {
                lights[0].DeTrigger();
            }
        }

        public void AddDrawablesToScene(Scene scene)
        {
            foreach (DrawablePolygonBody divider in laneDividers)
            {
                divider.AddDrawablesToScene(scene);
            }
            foreach (VerticalRollOver v in rollOvers)
            {
                v.AddDrawablesToScene(scene);
            }
            foreach (TexturedLight light in lights)
            {
                light.AddDrawablesToScene(scene);
            }
        }

        public void Update(float msElapsed)
        {
            // Starts true and is cleared by any unlit light, so it stays true only when all three
            // are lit after this frame's updates.
            bool eggPowerUp = true;
            foreach (TexturedLight light in lights)
            {
                light.Update(msElapsed);
                if (!light.Lit)
                {
                    eggPowerUp = false;
                }
            }

            if (eggPowerUp)
            {
                // One particle burst rises from each of the four posts, 4 units above the table.
                foreach (DrawablePolygonBody divider in laneDividers)
                {
                    PinballGame.Instance.ParticleSystem.AddRadialParticles(
                        new Vector3(divider.Position, 4f), 
                        new Vector3(0, 0, 5f),  
                        30, 
                        5,
                        Color.Orange, 
                        .3f,
                        40);
                }

                GameEngine.Engine.SoundManager.PlaySound("Cymbal");
                GameEngine.Engine.SoundManager.PlaySound("PopCrackle", laneDividers[1].Position);

                PinballGame.Instance.IncreaseMultiplier();
                // Turning all lights off makes the reward fire once per completed set instead of
                // on every later frame.
                foreach (TexturedLight light in lights)
                {
                    light.DeTrigger();
                }
            }
        }

        /// <summary>
        /// Turn off all the lights
        /// </summary>
        public void Reset()
        {
            foreach (TexturedLight light in lights)
            {
                light.DeTrigger();
            }
        }
    }

    #endregion
}
