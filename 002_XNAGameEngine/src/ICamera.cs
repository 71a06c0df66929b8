/*
 * Camera contract that supplies view and projection matrices. It has settable field of view, near
 * plane and far plane, a read-only camera position, and an Update method that takes the elapsed
 * milliseconds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAGameEngine
{
	public interface ICamera
	{
		float FieldOfView { get; set; }
		float NearPlane { get; set; }
		float FarPlane { get; set; }
        Vector3 CameraPosition { get; }

		Matrix GetViewMatrix();
		Matrix GetProjectionMatrix();

		void Update(float msElapsed);
	}
}
