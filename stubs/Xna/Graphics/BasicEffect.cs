// Stand-in for XNA Framework 3.1: the built-in lit/textured effect (plain; a property bag).
namespace Microsoft.Xna.Framework.Graphics
{
	// One of BasicEffect's three directional lights.
	public sealed class BasicDirectionalLight
	{
		internal BasicDirectionalLight()
		{
			DiffuseColor = Vector3.One;
			Direction = new Vector3(0, 0, -1);
		}

		public bool Enabled { get; set; }

		public Vector3 DiffuseColor { get; set; }

		public Vector3 SpecularColor { get; set; }

		public Vector3 Direction { get; set; }
	}

	public class BasicEffect : Effect
	{
		private readonly BasicDirectionalLight light0 = new BasicDirectionalLight();
		private readonly BasicDirectionalLight light1 = new BasicDirectionalLight();
		private readonly BasicDirectionalLight light2 = new BasicDirectionalLight();

		/// <summary>
		/// The effect pool argument is ignored; in XNA a pool shares effect parameters between the
		/// effects made with it.
		/// </summary>
		public BasicEffect(GraphicsDevice device, EffectPool effectPool)
			: base(device)
		{
			World = Matrix.Identity;
			View = Matrix.Identity;
			Projection = Matrix.Identity;
			DiffuseColor = Vector3.One;
			SpecularColor = Vector3.One;
			SpecularPower = 16f;
			Alpha = 1f;
		}

		public Matrix World { get; set; }

		public Matrix View { get; set; }

		public Matrix Projection { get; set; }

		public Texture2D Texture { get; set; }

		public bool TextureEnabled { get; set; }

		public bool VertexColorEnabled { get; set; }

		public bool LightingEnabled { get; set; }

		public bool PreferPerPixelLighting { get; set; }

		public Vector3 AmbientLightColor { get; set; }

		public Vector3 DiffuseColor { get; set; }

		public Vector3 SpecularColor { get; set; }

		public float SpecularPower { get; set; }

		public float Alpha { get; set; }

		public BasicDirectionalLight DirectionalLight0
		{
			get { return light0; }
		}

		public BasicDirectionalLight DirectionalLight1
		{
			get { return light1; }
		}

		public BasicDirectionalLight DirectionalLight2
		{
			get { return light2; }
		}
	}
}
