/*
 * Point values awarded for each scoring event; fields are public static and writable, so any code
 * may change them at run time.
 */
namespace Pinball
{
	public static class PinballScore
	{
		public static int DropTargetDropped = 500;
		public static int BumperTargetBumped = 500;
		public static int AllTargetsDropped = 5000;
		public static int AllBumpersBumped = 5000;
		public static int BallCaptured = 2000;
		public static int RedRollover = 100;
		public static int SideRollover = 500;
		public static int BumperBumped = 500;
		public static int EntryLaneRollover = 500;
		public static int MultiplierIncreased = 2000;
		/// <summary>
		/// The largest award, twenty times an all-targets bonus.
		/// </summary>
		public static int Jackpot = 100000;
	}
}
