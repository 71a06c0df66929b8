/*
 * Row of standing targets, each of which lights a lettered light when hit; lighting them all
 * lights the right dock. TargetTriggerBumperSet builds the targets and lights in AddBumpers and
 * links each target to its light. A hard enough hit triggers the light, and when Trigger returns
 * true the set counts it. When the count reaches the number of targets, the game enables capture
 * and kickback. Reset clears the count and the lights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XNAGameEngine;

namespace Pinball
{
    public class TargetTriggerBumper : DrawablePolygonBody, ITrigger
    {
        /// <summary>
        /// Cooldown between scoring hits, measured against total game time.
        /// </summary>
        private float msBetweenTriggers = 500;
        private TimeSpan lastTriggerTime = TimeSpan.Zero;
        private float centerHeight;
        private ITriggerable target;
        public ITriggerable Target { get { return target; } set { target = value; } }
        private TargetTriggerBumperSet bumperSet;
        public TargetTriggerBumper(Vector2 position, float rotation, float radius, float centerHeight, float thickness, TargetTriggerBumperSet bumperSet)
        {
            this.centerHeight = centerHeight;
            this.bumperSet = bumperSet;
            CompositeModel model = new CompositeModel();
            // Visible disk of 20 vertices textured with the target image; it does not collide. The
            // invisible rectangle below carries the collision shape.
            model.Components.Add(new PolygonVectorModel(Util.GenerateCircleVertices(radius, 20), new SceneModelParameters() { Color = Util.GetScaledColor(Color.White, 1), TextureName = "Target", Extrusion = thickness, IsCollisionEnabled = false }));
            model.Components.Add(new PolygonVectorModel(Util.GenerateRectangleVertices(radius, thickness), new SceneModelParameters() { IsVisible = false, IsCollisionEnabled = true }));
            Init(model, 0, true);
            physicsBody.Position = position;
            physicsBody.Rotation = rotation;
        }

        /// <summary>
        /// Turns the flat disk upright about Y, spins it about Z by the negated body rotation, and
        /// lifts it to centerHeight.
        /// </summary>
        public override Matrix GetWorldMatrix()
        {
            return Matrix.CreateRotationY(MathHelper.PiOver2) * Matrix.CreateRotationZ(-physicsBody.Rotation) * Matrix.CreateTranslation(new Vector3(physicsBody.Position, centerHeight));
        }

        public override void HandleCollision(Box2D.XNA.Contact contact, PolygonBody otherBody, ref Box2D.XNA.ContactImpulse impulse)
        {
            base.HandleCollision(contact, otherBody, ref impulse);
            // Ignores touches with a normal impulse of 10 or less, and does nothing when no target
            // is set.
            if (target != null && impulse.normalImpulses[0] > 10)
            {
                // lastTriggerTime starts at zero, so hits in the first 500 ms of game time are
                // also ignored.
                if ((GameEngine.Engine.CurrentGameTime.TotalGameTime - lastTriggerTime).TotalMilliseconds > msBetweenTriggers)
                {
                    lastTriggerTime = GameEngine.Engine.CurrentGameTime.TotalGameTime;
                    GameEngine.Engine.SoundManager.PlaySound("Clave", Position);
                    PinballGame.Instance.AddScore(PinballScore.BumperTargetBumped);
                    PinballGame.Instance.AddBonus(10);
                    // Only a true result counts toward the set's lit total.
                    if (target.Trigger())
                    {
                        bumperSet.TargetLit(this);
                    }
                }
            }
        }
    }

    public class TargetTriggerBumperSet
    {
        private List<TargetTriggerBumper> bumpers = new List<TargetTriggerBumper>();
        private List<TexturedLight> lights = new List<TexturedLight>();
        private List<TextTextureRenderer> renderers = new List<TextTextureRenderer>();
        /// <summary>
        /// Number of targets lit since the last Reset.
        /// </summary>
        private int numLit;
        /// <summary>
        /// One character per target, in creation order across all AddBumpers calls.
        /// </summary>
        private string letters;
        public TargetTriggerBumperSet(string letters)
        {
            this.letters = letters;
        }
        public void AddBumpers(Vector2 startPoint, float rotation, float radius, float centerHeight, float thickness, float spacing, int number)
        {
            Vector2 position = startPoint;
            // Targets sit edge to edge along the rotation direction with gaps of spacing; with
            // radius 2 and spacing 1 the step is 5.
            Vector2 stepper = Util.GetAngleUnitVector(rotation) * (radius * 2 + spacing);
            Vector2 lightPositioner = Util.GetAngleUnitVector(rotation) * (radius + spacing);
            // Swapping and negating the components turns the offset a quarter turn, so the lights
            // sit beside the row at radius plus spacing (3 in that example).
            lightPositioner = new Vector2(lightPositioner.Y, -lightPositioner.X);

            for (int i = 0; i < number; i++)
            {
                TargetTriggerBumper bumper = new TargetTriggerBumper(position, rotation, radius, centerHeight, thickness, this);
                bumper.Activate();
                bumpers.Add(bumper);
                TextTextureRenderer renderer = new TextTextureRenderer(64, 64);
                renderers.Add(renderer);
                // letterPos is shared across calls, so the total number of targets must not exceed
                // letters.Length, or Substring throws.
                renderer.RenderText(letters.Substring(letterPos++, 1), GameEngine.Engine.StandardFont, 50, Color.White, Color.TransparentBlack, PinballGame.Instance.CircleOutlineBlue, Color.White);
                // The name uses letterPos after the increment, so the textures are numbered from
                // 1.
                TexturedLight light = new TexturedLight(2.5f, Color.White, "TargetTriggerLightTexture" + letterPos, renderer.GetTexture());
                
                light.Position = position + lightPositioner;
                // The light faces back toward its target, 180 degrees from the offset direction.
                light.Rotation = Util.GetAngle(lightPositioner) + MathHelper.ToRadians(180);
                bumper.Target = light;
                lights.Add(light);
                LightFlare flare = new LightFlare(light, 1, 3, new Color(Util.GetColorScaledToWhite(Color.Blue, 0.25f), 0.5f), light);
                LightFlare.AddFlare(flare);
                position += stepper;
                
            }
        }

        /// <summary>
        /// Next unused index into letters.
        /// </summary>
        private int letterPos = 0;

        public void TargetLit(TargetTriggerBumper bumper)
        {
            numLit++;
            // Fires once, when the count reaches exactly the number of targets.
            if (numLit == bumpers.Count)
            {
                PinballGame.Instance.LightRightCapture();
                GameEngine.Engine.SoundManager.PlaySound("Cymbal");
                PinballGame.Instance.Jumbotron.ExplodeText("Right Dock Is Lit!", 0.5f);
                PinballGame.Instance.EnableKickBack();
            }
        }

        /// <summary>
        /// Clears both the count and the lights so the set can be lit again.
        /// </summary>
        public void Reset()
        {
            this.numLit = 0;
            foreach (TexturedLight light in lights)
            {
                light.DeTrigger();
            }
        }

        public void AddDrawablesToScene(Scene scene)
        {
            foreach (TargetTriggerBumper ttb in bumpers)
            {
                ttb.AddDrawablesToScene(scene);
            }
            foreach (TexturedLight tl in lights)
            {
                tl.AddDrawablesToScene(scene);
            }
        }
        /// <summary>
        /// Only the lights need ticking here.
        /// </summary>
        public void Update(float msElapsed)
        {
            foreach (TexturedLight tl in lights)
            {
                tl.Update(msElapsed);
            }
        }
    }
}
