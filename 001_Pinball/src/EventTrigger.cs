/*
 * Holds one delayed callback. Update adds elapsed milliseconds to a running total and, once the
 * total exceeds DelayMS, runs TriggerAction and returns false, which EventTriggerManager uses to
 * drop it.
 */
using System;

namespace Pinball
{
    public class EventTrigger
    {
        #region Variables and Properties

        private float delayMS;
        private float msSoFar;
        private Action triggerAction;

        public float DelayMS
        {
            get { return delayMS; }
            set { delayMS = value; }
        }
        public Action TriggerAction
        {
            get { return triggerAction; }
            set { triggerAction = value; }
        }

        #endregion

        #region Public methods

        public EventTrigger(float delayMS, Action triggerAction)
        {
            this.delayMS = delayMS;
            this.triggerAction = triggerAction;
        }

        public void Reset()
        {
            msSoFar = 0.0f;
        }
        public bool Update(float msElapsed)
        {
            msSoFar += msElapsed;
            // The test is strictly greater than: with DelayMS 100 and 16 ms frames, the action
            // fires on the seventh call (112), not the sixth (96).
            if (msSoFar > delayMS)
            {
                triggerAction();
                return false;
            }

            return true;
        }

        #endregion
    }
}
