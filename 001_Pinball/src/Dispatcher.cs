using System;
using System.Collections.Generic;
using System.Threading;

namespace Pinball
{
    /// <summary>
    /// This class is for threading issues.  When one thread wants another thread to something,
    /// it places an instruction here.
    /// </summary>
    public class Dispatcher
    {
        /// <summary>
        /// This is a double buffer. Dispatch adds to dispatches[listPos] while Pump runs the other
        /// list.
        /// </summary>
        List<Action>[] dispatches = new List<Action>[2];
        Mutex mutex = new Mutex();
        int listPos;

        public Dispatcher()
        {
            dispatches[0] = new List<Action>();
            dispatches[1] = new List<Action>();
        }

        public void Dispatch(Action dispatch)
        {
            mutex.WaitOne();
            dispatches[listPos].Add(dispatch);
            mutex.ReleaseMutex();
        }

        /// <summary>
        /// This method is a bit janky - it runs all the Actions that are currently in the list,
        /// but any new Actions added while these are running will be delayed by one pump!
        /// </summary>
        public void Pump()
        {
            // Count is read without the lock, so an action added right after this check waits
            // until the next pump.
            if (dispatches[listPos].Count > 0)
            {
                mutex.WaitOne();
                // The lists are swapped under the mutex, so later Dispatch calls go to the fresh
                // list while this one is run unlocked.
                listPos = 1 - listPos;
                mutex.ReleaseMutex();

                foreach (Action action in dispatches[1 - listPos])
                {
                    action();
                }

                // This assumes a single pumping thread. A second Pump running at the same time
                // could swap back onto this list.
                dispatches[1 - listPos].Clear();
            }
        }
    }
}
