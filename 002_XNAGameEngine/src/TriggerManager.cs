/*
 * Maps trigger names to lists of ITriggerable objects. AddTrigger appends to the list for a name,
 * creating the list on first use, and Trigger calls every registered object in the order it was
 * added.
 */
using System.Collections.Generic;

namespace XNAGameEngine
{
    public class TriggerManager
    {
        private Dictionary<string, List<ITriggerable>> triggers =
            new Dictionary<string,List<ITriggerable>>();

        public void AddTrigger(string trigger, ITriggerable toTrigger)
        {
            List<ITriggerable> objList = null;
            if (triggers.ContainsKey(trigger))
            {
                objList = triggers[trigger];
            }
            else
            {
                objList = new List<ITriggerable>();
                triggers[trigger] = objList;
            }

            // Duplicates are not filtered, so an object added twice is triggered twice.
            objList.Add(toTrigger);
        }

        public void Trigger(string trigger, bool triggerState)
        {
            // Names with no registered objects are ignored.
            if (triggers.ContainsKey(trigger))
            {
                foreach (ITriggerable obj in triggers[trigger])
                {
                    obj.Trigger(trigger, triggerState);
                }
            }
        }
    }
}
