// Stand-in for XNA Framework 3.1 (Xbox 360 .NET Compact Framework): Thread.SetProcessorAffinity,
// which picks hardware threads on the console. On the desktop it does nothing.
namespace System.Threading
{
	public static class ThreadProcessorAffinityExtensions
	{
		public static void SetProcessorAffinity(this Thread thread, params int[] hardwareThreads)
		{
		}
	}
}
