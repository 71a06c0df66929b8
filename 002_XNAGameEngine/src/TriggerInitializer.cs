/*
 * Holds two strings, Trigger and ToTrigger, behind plain get and set accessors with no checks, so
 * either may be null.
 */
namespace XNAGameEngine
{
    public class TriggerInitializer
    {
        private string trigger;
        public string Trigger
        {
            set
            {
                trigger = value;
            }
            get
            {
                return trigger;
            }
        }

        private string toTrigger;
        public string ToTrigger
        {
            get
            {
                return toTrigger;
            }
            set
            {
                toTrigger = value;
            }
        }
    }
}
