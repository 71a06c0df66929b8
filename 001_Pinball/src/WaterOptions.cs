using Microsoft.Xna.Framework;

namespace Pinball
{
	/// <summary>
	/// Settings for the Water component. The wave map offsets are fields, since Water moves them in
	/// place every frame.
	/// </summary>
	public class WaterOptions
	{
		public int Width;
		public int Height;
		public float CellSpacing;

		public string WaveMapAsset0;
		public string WaveMapAsset1;
		public Vector2 WaveMapVelocity0;
		public Vector2 WaveMapVelocity1;
		public Vector2 WaveMapOffset0;
		public Vector2 WaveMapOffset1;
		public float WaveMapScale;

		public Vector4 WaterColor;
		public Vector4 SunColor;
		public Vector3 SunDirection;
		public float SunFactor;
		public float SunPower;

		/// <summary>
		/// Width and height of the reflection and refraction maps.
		/// </summary>
		public int RenderTargetSize = 512;
	}
}
