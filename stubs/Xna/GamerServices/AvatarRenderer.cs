// Stand-in for XNA Framework 3.1: AvatarRenderer. Loaded at once; Draw draws nothing; the
// matrices and light direction are kept as set.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
	public class AvatarRenderer : IDisposable
	{
		// Bones in an avatar skeleton.
		public const int BoneCount = 71;

		private readonly AvatarDescription avatarDescription;

		public AvatarRenderer(AvatarDescription avatarDescription)
		{
			if (avatarDescription == null)
				throw new ArgumentNullException("avatarDescription");
			this.avatarDescription = avatarDescription;
			World = Matrix.Identity;
			View = Matrix.Identity;
			Projection = Matrix.Identity;
			LightDirection = new Vector3(0f, -1f, 0f);
		}

		public bool IsLoaded
		{
			get { return true; }
		}

		public Matrix World { get; set; }

		public Matrix View { get; set; }

		public Matrix Projection { get; set; }

		public Vector3 LightDirection { get; set; }

		public void Draw(IList<Matrix> bones, AvatarExpression expression)
		{
		}

		public void Dispose()
		{
		}
	}
}
