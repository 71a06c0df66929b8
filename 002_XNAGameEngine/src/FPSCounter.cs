/*
 * Adds up frame durations in milliseconds. Once the total passes WindowMS, it publishes the
 * average frame rate and the rate of the slowest frame in that window, then starts a new window.
 */
namespace XNAGameEngine
{
    public class FPSCounter
    {
        private int windowMS = 250;
        public int WindowMS
        {
            get { return windowMS; }
            set { windowMS = value; }
        }

        /// <summary>
        /// Both published rates keep their last values until the next window closes, and they stay
        /// 0 before the first window ends.
        /// </summary>
        private float averageFPS = 0;
        public float AverageFPS
        {
            get { return averageFPS; }
        }

        private float longestFPS = 0;
        public float LongestFPS
        {
            get { return longestFPS; }
        }

        private int framesInWindow = 0;
        private float msElapsedInWindow = 0;
        private float longestSoFar = 0;

        public void RegisterFrame(float msElapsed)
        {
            if (msElapsed > longestSoFar)
            {
                longestSoFar = msElapsed;
            }
            framesInWindow++;
            msElapsedInWindow += msElapsed;
            // With windowMS 250 and 16 ms frames, the 16th frame brings the total to 256 > 250, so
            // avgMS = 256 / 16 = 16 and averageFPS = 1000 / 16 = 62.5.
            if (msElapsedInWindow > windowMS)
            {
                // avgMS * count = windowMS
                // count = windowMS / avgMS
                float avgMS = msElapsedInWindow / framesInWindow;
                averageFPS = 1 / avgMS * 1000.0f;
                // Taken from the slowest frame, so LongestFPS is the worst-case rate within the
                // window.
                longestFPS = 1 / longestSoFar * 1000.0f;
                framesInWindow = 0;
                msElapsedInWindow = 0;
                longestSoFar = 0;
            }
        }
    }
}
