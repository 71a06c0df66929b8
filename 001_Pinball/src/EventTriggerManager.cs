/*
 * Runs timed EventTriggers each frame. Additions and removals wait in the toAdd and toRemove
 * queues and reach the active list only after Update has stepped every active trigger, so no
 * caller changes the list being enumerated, including trigger actions that run inside that loop.
 * Update itself queues each trigger that fires for removal. ClearAll only sets a flag, and the
 * same applying step acts on it.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Pinball
{
    public class EventTriggerManager
    {
        #region Variables

        private List<EventTrigger> activeEventTriggers = new List<EventTrigger>();
        private List<EventTrigger> toRemove = new List<EventTrigger>();
        private List<EventTrigger> toAdd = new List<EventTrigger>();

        private Mutex mutex = new Mutex();
        private bool clearAll;

        #endregion

        #region Public methods

        public void AddEventTrigger(EventTrigger trigger)
        {
            // Zeroing the count lets a trigger that has already fired or been removed be added
            // again.
            trigger.Reset();
            // With elapsed time just zeroed, this fires the action at once only when DelayMS is
            // negative; a trigger that fired here is not queued, so it fires only once.
            if (trigger.Update(0.0f))
            {
                mutex.WaitOne();
                toAdd.Add(trigger);
                mutex.ReleaseMutex();
            }
        }
        public void RemoveEventTrigger(EventTrigger trigger)
        {
            mutex.WaitOne();
            toRemove.Add(trigger);
            mutex.ReleaseMutex();
        }
        public void Update(float msElapsed)
        {
            foreach (EventTrigger trigger in activeEventTriggers)
            {
                if (!trigger.Update(msElapsed))
                {
                    // A false return means the action has just run, and the trigger stays in the
                    // active list until UpdateAddRemove below.
                    toRemove.Add(trigger);
                }
            }

            UpdateAddRemove();
        }
        public void ClearAll()
        {
            clearAll = true;
        }
        /// <summary>
        /// Delegate equality compares target and method, so a separately created delegate for the
        /// same method and instance still matches. The removal waits for the applying step at the
        /// end of the next Update.
        /// </summary>
        public void RemoveEventTriggersByAction(Action triggerAction)
        {
            foreach(EventTrigger eventTrigger in activeEventTriggers)
            {
                if (eventTrigger.TriggerAction == triggerAction)
                {
                    toRemove.Add(eventTrigger);
                }
            }
        }
        private void UpdateAddRemove()
        {
            if (toRemove.Count > 0)
            {
                mutex.WaitOne();
                foreach (EventTrigger trigger in toRemove)
                {
                    // List.Remove drops only the first occurrence and ignores a trigger that is
                    // not present.
                    activeEventTriggers.Remove(trigger);
                }
                toRemove.Clear();
                mutex.ReleaseMutex();
            }
            if (toAdd.Count > 0)
            {
                mutex.WaitOne();
                foreach (EventTrigger trigger in toAdd)
                {
                    activeEventTriggers.Add(trigger);
                }
                toAdd.Clear();
                mutex.ReleaseMutex();
            }
            // Clearing runs after additions, so triggers queued in the same frame as ClearAll are
            // dropped too.
            if (clearAll)
            {
                mutex.WaitOne();
                activeEventTriggers.Clear();
                mutex.ReleaseMutex();
                clearAll = false;
            }
        }

        #endregion
    }
}
