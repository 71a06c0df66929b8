/*
 * Runs the table's lights: each light fades between an off and an on brightness over LightMS
 * milliseconds, can pulse once or repeatedly, and can be driven by a shared attract show. Every
 * light adds itself to a static list when it is built. UpdateAttract writes Alpha on that list to
 * sweep a bright band, and ResetAttract ends the show by dimming every light. Trigger and
 * DeTrigger only set flags; the per-frame Update moves msSoFar and stops it at either end.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;
using Box2D.XNA;
using Microsoft.Xna.Framework.Audio;

namespace Pinball
{
    /// <summary>
    /// LightBase provides the base functionality for a light, including turning on/off and oscillation
    /// </summary>
    public class LightBase : TexturedPolygon, IAlphaProvider, ITriggerable
    {
        /// <summary>
        /// Milliseconds into the current attract phase, shared by all lights.
        /// </summary>
        private static float attractMS = 0;
        static private List<LightBase> lights = new List<LightBase>();

        static public void ResetAttract()
        {
            attractMS = 0;
            attractMode = ELightAttractMode.UpDown;
            foreach (LightBase light in lights)
            {
                light.DeTrigger();
            }
        }

        static private ELightAttractMode attractMode = ELightAttractMode.UpDown;
        static public void UpdateAttract(float msElapsed)
        {
            attractMS += msElapsed;
            // Each phase lasts 4000 ms, and then the mode steps to the other of its first two
            // values.
            if (attractMS > 4000)
            {
                attractMS = 0;
                attractMode = (ELightAttractMode)(((int)attractMode + 1) % 2);
            }

            switch (attractMode)
            {
                case ELightAttractMode.UpDown:
                    // Half a sine period fits into 4000 ms, so the band radius goes from 0 to 160
                    // and back in each phase. Example: at 2000 ms dist is 160, and a light 150
                    // from the origin is 10 away, so it gets alpha 0.5.
                    float height = Math.Abs((float)Math.Sin(2 * (float)Math.PI * (attractMS / 8000)));
                    float dist = height * 160;
                    
                    foreach (LightBase light in lights)
                    {
                        float distToLight = Math.Abs(dist - light.Position.Length());
                        if (distToLight < 20)
                        {
                            light.Alpha = (20 - distToLight) / 20;
                        }
                        else
                        {
                            light.Alpha = 0;
                        }
                    }
                    break;

                case ELightAttractMode.LeftRight:
                    // This equals cos(2*pi*t/4000)/2, a target angle that sweeps from 0.5 to -0.5
                    // radians and back in one phase. Example: at t=0 the target is 0.5, so a light
                    // at angle 0.4 has diff 0.1 and gets alpha 0.5.
                    float sinLerp = (float)Math.Sin(Math.PI/2 + 2*Math.PI * (attractMS / 4000)) / 2;
                    foreach (LightBase light in lights)
                    {
                        float lightAngle = Util.GetAngle(light.Position);
                        float diff = Math.Abs(Util.AngularDifference(lightAngle, sinLerp));
                        if (diff < .2f)
                        {
                            light.Alpha = (.2f - diff) / .2f;
                        }
                        else
                        {
                            light.Alpha = 0;
                        }
                    }
                    break;
            }
        }

        #region Properties

        public float LightOffLevel
        {
            get { return lightOffLevel; }
            set { lightOffLevel = value; }
        }

        public float LightOnLevel
        {
            get { return lightOnLevel; }
            set { lightOnLevel = value; }
        }

        public string LightSound
        {
            get { return lightSound; }
            set { lightSound = value; }
        }

        public float Alpha
        {
            get
            {
                // With the defaults, msSoFar at 150 of 300 gives the fraction 0.5 between the off
                // level 0.1 and the on level 1.
                return MathUtil.Lerp(lightOffLevel, lightOnLevel, msSoFar / LightMS);
            }
            // The setter is the inverse of the getter, so a set alpha reads back unchanged. Below
            // the off level msSoFar goes negative: with the defaults 0.1 and 1, setting 0 stores
            // msSoFar = -300 / 9.
            set { msSoFar = LightMS * (value - lightOffLevel) / (lightOnLevel - lightOffLevel); }
        }

        public float LightMS
        {
            get { return lightMS; }
            set { lightMS = value; }
        }

        public bool Lit
        {
            get { return lit; }
        }

        public bool Pulsing
        {
            get { return pulsing; }
            set { pulsing = value; }
        }

        public bool OneShotPulse
        {
            get { return oneShotPulse; }
            set { oneShotPulse = value; }
        }
        
        #endregion 

        private float lightOffLevel = .1f;
        private float lightOnLevel = 1;
        private float lightMS = 300;

        /// <summary>
        /// Fade position in milliseconds: 0 is the off level and lightMS is the on level. It leaves
        /// that range only when Alpha is set outside the two levels.
        /// </summary>
        private float msSoFar = 0;

        private bool lit = false;
        /// <summary>
        /// lighting and dimming say which way Update moves msSoFar; lit is the state that Trigger
        /// and DeTrigger test.
        /// </summary>
        private bool lighting = false;
        private bool dimming = false;
        private bool pulsing = false;
        private bool oneShotPulse = false;
        private string lightSound = null;

        public LightBase()
        {
            lights.Add(this);
        }

        public bool Trigger()
        {
            return Trigger(true);
        }

        public bool Trigger(bool playSound)
        {
            // Only an unlit light starts, and its fade restarts from 0 even if it was part way
            // through dimming. The return value says whether anything changed.
            if (!lit)
            {
                lighting = true;
                dimming = false;
                lit = true;
                msSoFar = 0;
                if (playSound && lightSound != null)
                    GameEngine.Engine.SoundManager.PlaySound(lightSound);
                return true;
            }
            else return false;
        }

        public bool DeTrigger()
        {
            // A light that is still away from its off level counts as needing a dim even when it
            // is no longer lit, so a fade-in that is cut short also fades back out, and a light
            // the attract show set below its off level comes back up to it.
            if ((lit || pulsing) || msSoFar!=0)
            {
                dimming = true;
                lighting = false;
                lit = false;
                return true;
            }
            else return false;
        }

        public override void Update(float msElapsed)
        {
            base.Update(msElapsed);

            // Only one direction moves per frame, and lighting is checked first.
            if (lighting)
            {
                msSoFar += msElapsed;
                if (msSoFar > lightMS)
                {
                    msSoFar = lightMS;
                    lighting = false;
                    // A pulse turns round at the top: the light becomes unlit and starts dimming,
                    // so Lit reads false for the whole fall.
                    if (pulsing)
                    {
                        lighting = false;
                        lit = false;
                        dimming = true;
                    }
                }
            }
            else if (dimming)
            {
                msSoFar -= msElapsed;
                if (msSoFar < 0)
                {
                    msSoFar = 0;
                    dimming = false;

                    // A repeating pulse re-triggers silently at the bottom and loops for as long
                    // as Pulsing stays true; a one-shot pulse ends here, unlit.
                    if (pulsing && !oneShotPulse)
                    {
                        Trigger(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// TexturedLight implements a very simple light, which is basically just a rectangle or square that has a texture and color.
    /// </summary>
    public class TexturedLight : LightBase
    {
        public TexturedLight(float width, float height, Color color, String textureName, Texture2D texture)
        {
            srcVertices = Util.GenerateRectangleVertices(width, height);
            this.textureName = textureName;
            this.texture = texture;
            // The alpha of 0.99 keeps the light on the blended drawing path, which TexturedPolygon
            // picks for any colour below full alpha.
            this.color = new Color(color, .99f);
            extrusion = .1f;
            Init();
        }

        /// <summary>
        /// A square with side radius*2.
        /// </summary>
        public TexturedLight(float radius, Color color, String textureName, Texture2D texture)
            : this(radius * 2, radius * 2, color, textureName, texture)
        {
        }
    }
}
