/*
 * Animates a named property of any object over time through reflection. ValueInterpolator keeps
 * the clock and the repeat and ping-pong state, and writes each step's value with
 * PropertyInfo.SetValue. The typed subclasses only turn a 0 to 1 fraction into a float, Vector2 or
 * Color between their start and end values. ValueInterpolationManager holds the running
 * interpolators, lets a newly added one replace any on the same object and property, and drops
 * each one whose Update returns false.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;
using System.Reflection;


namespace Pinball
{
    public class ValueInterpolator
    {
        protected float durationMS;
        /// <summary>
        /// Position in the run: it counts up to durationMS, and during the pong half it counts back
        /// down to 0.
        /// </summary>
        protected float msSoFar;
        private object targetObject;
        /// <summary>
        /// Type.GetProperty returns null for an unknown name, and Update then fails on its first
        /// write, so the name must match a public property of the target's type.
        /// </summary>
        protected PropertyInfo propInfo;
        protected bool repeat;
        protected bool pingPong;
        private bool inPong = false;

        public float DurationMS
        {
            get { return durationMS; }
            set { durationMS = value; }
        }

        public object TargetObject
        {
            get { return targetObject; }
            set { targetObject = value; }
        }

        public string TargetProperty
        {
            get { return propInfo.Name; }
            // The lookup uses the current target, so TargetObject must be set first.
            set { propInfo = targetObject.GetType().GetProperty(value); }
        }

        public bool Repeat
        {
            get { return repeat; }
            set { repeat = value; }
        }

        public bool PingPong
        {
            get { return pingPong; }
            set { pingPong = value; }
        }

        public ValueInterpolator()
        {
        }

        public ValueInterpolator(object obj, string propertyName)
        {
            targetObject = obj;
            propInfo = obj.GetType().GetProperty(propertyName);
        }

        public void Reset()
        {
            msSoFar = 0;
            inPong = false;
        }

        public bool Update(float msElapsed)
        {
            // The reverse half of a ping-pong run counts down, writes the start value on passing
            // 0, and then starts forward again or ends.
            if (inPong)
            {
                msSoFar -= msElapsed;
                if (msSoFar < 0)
                {
                    propInfo.SetValue(targetObject, GetValue(0), null);
                    if (repeat)
                    {
                        msSoFar = 0;
                        inPong = false; 
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                msSoFar += msElapsed;
                // The final value is written exactly at the end so an overshoot never leaves the
                // property between steps. The SetValue below then writes it again with a clamped or reset
                // fraction.
                if (msSoFar > durationMS)
                {
                    propInfo.SetValue(targetObject, GetValue(1), null);

                    // Ping-pong clamps to the end and turns round, repeat jumps back to the start,
                    // and otherwise the run ends with the property at its end value. Example with
                    // 1000 ms: a step that reaches 1100 clamps to 1000, and a following 200 ms
                    // step gives the fraction 0.8.
                    if (pingPong)
                    {
                        msSoFar = durationMS;
                        inPong = true;
                    }
                    else if (repeat)
                        msSoFar = 0;
                    else
                        return false;
                }
            }
            // durationMS must be positive because it divides the position, and the property's type
            // must match what GetValue returns, or SetValue throws.
            propInfo.SetValue(targetObject, GetValue(msSoFar / durationMS), null);
            // True means the interpolator is still running; the manager drops it on false.
            return true;
        }

        protected virtual object GetValue(float lerp)
        {
            // The base class has no values of its own; subclasses supply them.
            return null;
        }

        public bool TargetsIdenticalProperty(ValueInterpolator otherInterpolator)
        {
            // Matches the same object by reference and the same property by name.
            return otherInterpolator.TargetObject == targetObject && otherInterpolator.TargetProperty == propInfo.Name;
        }
    }

    public class FloatValueInterpolator : ValueInterpolator
    {
        private float startValue;
        private float endValue;

        public float StartValue
        {
            get { return startValue; }
            set { startValue = value; }
        }

        public float EndValue
        {
            get { return endValue; }
            set { endValue = value; }
        }

        public FloatValueInterpolator()
            : base()
        {
        }

        public FloatValueInterpolator(object obj, string propertyName, float startValue, float endValue, float durationMS)
            : base(obj, propertyName)
        {
            this.startValue = startValue;
            this.endValue = endValue;
            this.durationMS = durationMS;
        }

        protected override object GetValue(float lerp)
        {
            return MathUtil.Lerp(startValue, endValue, lerp);
        }
    }

    public class Vector2ValueInterpolator : ValueInterpolator
    {
        private Vector2 startValue;
        private Vector2 endValue;

        public Vector2 StartValue
        {
            get { return startValue; }
            set { startValue = value; }
        }

        public Vector2 EndValue
        {
            get { return endValue; }
            set { endValue = value; }
        }

        public Vector2ValueInterpolator()
            : base()
        {
        }

        public Vector2ValueInterpolator(object obj, string propertyName, Vector2 startValue, Vector2 endValue, float durationMS)
            : base(obj, propertyName)
        {
            this.startValue = startValue;
            this.endValue = endValue;
            this.durationMS = durationMS;
        }

        protected override object GetValue(float lerp)
        {
            return Vector2.Lerp(startValue, endValue, lerp);
        }
    }

    public class ColorValueInterpolator : ValueInterpolator
    {
        private Color startValue;
        private Color endValue;

        public Color StartValue
        {
            get { return startValue; }
            set { startValue = value; }
        }

        public Color EndValue
        {
            get { return endValue; }
            set { endValue = value; }
        }

        public ColorValueInterpolator()
            : base()
        {
        }

        public ColorValueInterpolator(object obj, string propertyName, Color startValue, Color endValue, float durationMS)
            : base(obj, propertyName)
        {
            this.startValue = startValue;
            this.endValue = endValue;
            this.durationMS = durationMS;
        }

        protected override object GetValue(float lerp)
        {
            return Color.Lerp(startValue, endValue, lerp);
        }
    }

    public class ValueInterpolationManager
    {
        private List<ValueInterpolator> activeInterpolators = new List<ValueInterpolator>();

        /// <summary>
        /// Removals wait here because a List cannot change during the foreach that walks it.
        /// </summary>
        private List<ValueInterpolator> toRemove = new List<ValueInterpolator>();

        public void AddInterpolator(ValueInterpolator interpolator)
        {
            // The new one replaces any old one
            foreach (ValueInterpolator oldInter in activeInterpolators)
            {
                // Older interpolators on the same property are only queued. They stay in the list
                // until the next flush, so both run in the next Update, and the new one, added
                // later, writes last.
                if (oldInter.TargetsIdenticalProperty(interpolator))
                    toRemove.Add(oldInter);
            }

            activeInterpolators.Add(interpolator);
            // Reset followed by Update(0) writes the start value at once and lets a reused
            // interpolator start over.
            interpolator.Reset();            
            interpolator.Update(0);
        }

        public void RemoveInterpolator(ValueInterpolator interpolator)
        {
            // Removes at once, so this must not be called while Update is walking the list.
            activeInterpolators.Remove(interpolator);
        }

        public void RemoveInterpolators(object targetObject, string propertyName)
        {
            foreach (ValueInterpolator interpolator in activeInterpolators)
                if (interpolator.TargetObject == targetObject && interpolator.TargetProperty == propertyName)
                {
                    toRemove.Add(interpolator);
                }
            // Flushes this removal along with any queued earlier.
            RemoveToRemove();
        }

        public void Update(float msElapsed)
        {
            foreach (ValueInterpolator interpolator in activeInterpolators)
            {
                if (!interpolator.Update(msElapsed))
                    toRemove.Add(interpolator);
            }
            RemoveToRemove();
        }

        private void RemoveToRemove()
        {
            foreach (ValueInterpolator removeInter in toRemove)
                activeInterpolators.Remove(removeInter);
            toRemove.Clear();
        }
    }
}
