namespace Pinball
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (PinballGame game = new PinballGame())
            {
                game.Run();
            }
        }
    }
#endif
}
