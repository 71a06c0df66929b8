/*
 * Builds pinball rollover sensors on physics bodies. RollOver.BeginContact decides whether a
 * contact counts; if it does, it calls the optional Target's Trigger and then the optional
 * TriggerAction with the other body. The subclasses differ in shape and in the action they
 * install, and CircleLightRolloverCollection lays the lit circles out in a row and updates and
 * draws their lights.
 */
using System;
using System.Collections.Generic;
using Box2D.XNA;
using XNAGameEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pinball
{
    public class RollOver : DrawablePolygonBody, ITrigger
    {
        #region Variables and Properties

        private ITriggerable target;
        private TriggerAction triggerAction;

        private bool delayReset = true;

        /// <summary>
        /// Starts at zero game time, so with DelayReset on, no contact triggers during the first
        /// 500 ms of game time.
        /// </summary>
        private TimeSpan lastTriggerTime = new TimeSpan(0L);

        public TriggerAction TriggerAction
        {
            get { return triggerAction; }
            set { triggerAction = value; }
        }
        public ITriggerable Target
        {
            get { return target; }
            set { target = value; }
        }
        public bool DelayReset
        {
            get { return delayReset; }
            set { delayReset = value; }
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Triggers the target item and the trigger action when contact begins.
        /// </summary>
        public override void BeginContact(Contact contact, PolygonBody otherBody)
        {
            // CollisionCount is read before base.BeginContact runs. With DelayReset on, a trigger
            // at 10.0 s blocks a contact at 10.3 s (300 ms) but allows one at 10.6 s, as long as
            // no other body is counted as touching.
            if (!delayReset || (this.CollisionCount == 0 && (GameEngine.Engine.CurrentGameTime.TotalGameTime - lastTriggerTime).TotalMilliseconds > 500.0))
            {
                if (target != null)
                {
                    target.Trigger();
                }
                // Recorded on every accepted contact, even with DelayReset off, so turning it on
                // later measures from the last trigger.
                lastTriggerTime = GameEngine.Engine.CurrentGameTime.TotalGameTime;
                if (triggerAction != null)
                {
                    triggerAction(otherBody);
                }
            }

            base.BeginContact(contact, otherBody);
        }

        #endregion
    }

    public class VerticalRollOver : RollOver
    {
        /// <summary>
        /// The drawn strip is 0.5 wide, but the invisible sensor is 4.0 wide, both 3.0 high, so
        /// contacts register across a band wider than what is drawn.
        /// </summary>
        const float width = 0.5f;
        const float collisionWidth = 4.0f;
        const float height = 3.0f;

        public VerticalRollOver()
        {
            CompositeModel model = new CompositeModel();
            model.Components.Add(new PolygonVectorModel(Util.GenerateRectangleVertices(width, height), new SceneModelParameters() { Color = Util.GetScaledColor(Color.Yellow, 0.7f), Extrusion = 0.5f, IsCollisionEnabled = false }));
            model.Components.Add(new PolygonVectorModel(Util.GenerateRectangleVertices(collisionWidth, height), new SceneModelParameters() { IsSensor = true, IsVisible = false }));
            Init(model, 0.0f, true);

            // Uses 1000, the same group value WallCollection gives its walls.
            SetCollisionGroup(1000);
        }
    }
    public class CircleRolloverSensor : RollOver
    {
        public CircleRolloverSensor(Vector2 position, float radius, TriggerAction triggerAction)
        {
            Init(new CircleModel(radius, new SceneModelParameters() { IsSensor = true, IsVisible = false }), 0.0f, true);
            this.Position = position;
            this.TriggerAction = triggerAction;
        }
    }
    public class CircleLightRollover : RollOver
    {
        #region Variables and Properties

        private TexturedLight light;

        public TexturedLight Light
        {
            get { return light; }
        }

        #endregion

        #region Public methods

        public CircleLightRollover(Vector2 position, float radius)
        {
            Init(new CircleModel(radius, new SceneModelParameters() { IsSensor = true, IsVisible = false }), 0.0f, true);

            light = new TexturedLight(radius, Color.White, "CircleLightRolloverTexture", PinballGame.Instance.CircleOutlineYellow);
            light.Pulsing = true;
            light.OneShotPulse = true;

            this.Position = position;
            light.Position = position;

            LightFlare flare = new LightFlare(light, 1.0f, 3.0f, new Color(Util.GetColorScaledToWhite(Color.Yellow, 0.25f), 0.3f), light);
            LightFlare.AddFlare(flare);

            // Assigning TriggerAction later replaces this, which removes the light pulse, the
            // sound and the score.
            this.TriggerAction = FlashRollover;
        }

        #endregion
        #region Private methods

        private void FlashRollover(PolygonBody triggerBody)
        {
            light.Trigger();
            GameEngine.Engine.SoundManager.PlaySound("SnareRim", Position);
            PinballGame.Instance.AddScore(PinballScore.RedRollover);
        }

        #endregion
    }
    public class CircleLightRolloverCollection
    {
        private List<CircleLightRollover> rollovers = new List<CircleLightRollover>();
        
        public void AddLights(Vector2 position, float rotation, float spacing, int numLights)
        {
            // Each light is offset from the one before by this vector, so three lights sit at
            // position, position + direction and position + 2 × direction. The parameter is a
            // copy, so the caller's vector does not change.
            Vector2 direction = Util.GetAngleUnitVector(rotation) * spacing;
            for (int i = 0; i < numLights; i++)
            {
                // Every light uses radius 2.5 regardless of spacing, and each AddLights call
                // appends to the same list.
                CircleLightRollover light = new CircleLightRollover(position, 2.5f);
                light.Activate();
                rollovers.Add(light);
                position += direction;
            }
        }

        public void Update(float msElapsed)
        {
            foreach (CircleLightRollover rollover in rollovers)
            {
                rollover.Light.Update(msElapsed);
            }
        }
        public void AddDrawablesToScene(Scene scene)
        {
            foreach (CircleLightRollover rollover in rollovers)
            {
                rollover.Light.AddDrawablesToScene(scene);
            }
        }
    }
}
