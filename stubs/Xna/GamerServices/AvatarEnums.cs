// Stand-in for XNA Framework 3.1: the avatar enums and AvatarExpression (eyes, eyebrows and mouth
// an animation asks for).
namespace Microsoft.Xna.Framework.GamerServices
{
	public enum AvatarAnimationPreset
	{
		Clap = 8,
		Wave,
		Celebrate,
		// Not in XNA 3.1; the game names it (Boat.cs).
		DancingGentle,
	}

	public enum AvatarEye
	{
		Neutral = 0,
		Happy,
		Shocked,
	}

	public enum AvatarEyebrow
	{
		Neutral = 0,
		Raised,
	}

	public enum AvatarMouth
	{
		Neutral = 0,
		Laughing,
		Shocked,
	}

	public struct AvatarExpression
	{
		public AvatarEye LeftEye { get; set; }

		public AvatarEye RightEye { get; set; }

		public AvatarEyebrow LeftEyebrow { get; set; }

		public AvatarEyebrow RightEyebrow { get; set; }

		public AvatarMouth Mouth { get; set; }
	}
}
