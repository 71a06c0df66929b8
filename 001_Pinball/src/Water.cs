/*
 * Draws a flat, animated water surface as a grid mesh whose shader combines a reflection map, a
 * refraction map and two scrolling wave normal maps. Options must be set before Initialize, which
 * builds the grid from Width, Height and CellSpacing. EffectAsset, Options and World must be set
 * before LoadContent, which loads the wave maps and effect and creates the render targets. Each
 * frame, Update scrolls the wave offsets and SetCamera supplies the view-projection and eye
 * position. UpdateWaterMaps then renders the scene through the callbacks into both targets, and
 * Draw renders the mesh using them.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;


namespace Pinball
{
	public class Water : DrawableGameComponent
	{
		/// <summary>
		/// Draws the scene with a given transform, and it receives the mirror matrix when filling
		/// the reflection map.
		/// </summary>
		public RenderObjects RenderObjects
		{
			set { mDrawFunc = value; }
		}
		/// <summary>
		/// Draws the scene for the refraction pass and is always called with the identity matrix.
		/// </summary>
		public RenderObjects UnderwaterRenderObjects
		{
			set { mUnderwaterDrawFunc = value; }
		}

		public string EffectAsset
		{
			get { return mEffectAsset; }
			set { mEffectAsset = value; }
		}

		public RenderTarget2D RefractionMap
		{
			get { return mRefractionMap; }
			set { mRefractionMap = value; }
		}
		public RenderTarget2D ReflectionMap
		{
			get { return mReflectionMap; }
			set { mReflectionMap = value; }
		}

		public WaterOptions Options
		{
			get { return mOptions; }
			set { mOptions = value; }
		}

		public Matrix World
		{
			get { return mWorld; }
			set { mWorld = value; }
		}

		public Water(Game game)
			: base(game)
		{
		}

		public override void Initialize()
		{
			base.Initialize();

			// Width and Height count vertices, not cells, so 4 by 3 gives 12 vertices and 3 times
			// 2 times 2, or 12, triangles.
			mNumVertices = mOptions.Width * mOptions.Height;
			mNumTris = (mOptions.Width - 1) * (mOptions.Height - 1) * 2;

			// fill in vertex data
			VertexPositionTexture[] verts = new VertexPositionTexture[mNumVertices];

			Vector3[] gridVerts;
			int[] indices;
			// Height is passed as the row count and Width as the column count, which matches the
			// row-major index i times Width plus j used below.
			GenTriGrid(mOptions.Height, mOptions.Width,
				mOptions.CellSpacing, mOptions.CellSpacing,
				Vector3.Zero, out gridVerts, out indices);

			for (int i = 0; i < mOptions.Height; ++i)
			{
				for (int j = 0; j < mOptions.Width; ++j)
				{
					int vertIndex = i * mOptions.Width + j;

					verts[vertIndex].Position = gridVerts[vertIndex];
					// Texture coordinates run from 0 to (n-1)/n, so the last row and column stop
					// one step short of 1.
					verts[vertIndex].TextureCoordinate = new Vector2(
						(float)j / mOptions.Width, (float)i / mOptions.Height);
				}
			}

			// create the vertex buffer
			mVertexBuffer = new VertexBuffer(Game.GraphicsDevice, VertexPositionTexture.SizeInBytes * mOptions.Width * mOptions.Height,
				BufferUsage.WriteOnly);

			// write the vertex data to video RAM
			mVertexBuffer.SetData(verts);

			// create the index buffer
			mIndexBuffer = new IndexBuffer(Game.GraphicsDevice, typeof(int), indices.Length, BufferUsage.WriteOnly);

			// write the index data to video RAM
			mIndexBuffer.SetData(indices);

			// create the vertex decloration from the vertex shader input signature
			mDecl = new VertexDeclaration(Game.GraphicsDevice, VertexPositionTexture.VertexElements);
		}

		/// <summary>
		/// World is written into the effect here only once, so a later change to World reaches
		/// WorldViewProj but not this parameter.
		/// </summary>
		protected override void LoadContent()
		{
			base.LoadContent();

			// load the 2 wave maps
			mWaveMap0 = Game.Content.Load<Texture2D>(mOptions.WaveMapAsset0);
			mWaveMap1 = Game.Content.Load<Texture2D>(mOptions.WaveMapAsset1);

			// create render targets for above/below-water reflections.
			PresentationParameters pp = Game.GraphicsDevice.PresentationParameters;
			// Both targets copy the back buffer's format and multisampling settings, and their
			// size is the square RenderTargetSize.
			SurfaceFormat format = pp.BackBufferFormat;
			MultiSampleType numSamples = pp.MultiSampleType;
			int sampleQuality = pp.MultiSampleQuality;

			mRefractionMap = new RenderTarget2D(Game.GraphicsDevice, mOptions.RenderTargetSize, mOptions.RenderTargetSize, 1, format, numSamples, sampleQuality);
			mReflectionMap = new RenderTarget2D(Game.GraphicsDevice, mOptions.RenderTargetSize, mOptions.RenderTargetSize, 1, format, numSamples, sampleQuality);

			// load the water effect
			mEffect = Game.Content.Load<Effect>(mEffectAsset);

			// initialize static effect parameters
			if (mEffect != null)
			{
				mEffect.Parameters["WaveMap0"].SetValue(mWaveMap0);
				mEffect.Parameters["WaveMap1"].SetValue(mWaveMap1);

				mEffect.Parameters["TexScale"].SetValue(mOptions.WaveMapScale);

				mEffect.Parameters["WaterColor"].SetValue(mOptions.WaterColor);
				mEffect.Parameters["SunColor"].SetValue(mOptions.SunColor);
				// The sun direction is normalized before upload, so Options may hold a direction
				// of any non-zero length.
				mEffect.Parameters["SunDirection"].SetValue(Vector3.Normalize(mOptions.SunDirection));
				mEffect.Parameters["SunFactor"].SetValue(mOptions.SunFactor);

				mEffect.Parameters["World"].SetValue(mWorld);
			}
		}

		/// <summary>
		/// Offsets advance by velocity times elapsed seconds, and each component resets to 0 on
		/// reaching 1 or -1. At 0.05 per second, X reaches 1 after 20 seconds and jumps back to 0.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			// cycle the wavemap offsets
			mOptions.WaveMapOffset0 += mOptions.WaveMapVelocity0 * (float)gameTime.ElapsedGameTime.TotalSeconds;
			mOptions.WaveMapOffset1 += mOptions.WaveMapVelocity1 * (float)gameTime.ElapsedGameTime.TotalSeconds;

			// wrap the offsets
			if (mOptions.WaveMapOffset0.X >= 1.0f || mOptions.WaveMapOffset0.X <= -1.0f)
				mOptions.WaveMapOffset0.X = 0.0f;
			if (mOptions.WaveMapOffset1.X >= 1.0f || mOptions.WaveMapOffset1.X <= -1.0f)
				mOptions.WaveMapOffset1.X = 0.0f;

			if (mOptions.WaveMapOffset0.Y >= 1.0f || mOptions.WaveMapOffset0.Y <= -1.0f)
				mOptions.WaveMapOffset0.Y = 0.0f;
			if (mOptions.WaveMapOffset1.Y >= 1.0f || mOptions.WaveMapOffset1.Y <= -1.0f)
				mOptions.WaveMapOffset1.Y = 0.0f;
		}

		public override void Draw(GameTime gameTime)
		{
			// Culling is off so the surface shows from above and below, and the counter-clockwise
			// setting is restored at the end.
			Game.GraphicsDevice.RenderState.CullMode = CullMode.None;

			// update effect parameters
			UpdateEffectParams();

			Game.GraphicsDevice.Indices = mIndexBuffer;

			// setup to render the mesh
			Game.GraphicsDevice.Vertices[0].SetSource(mVertexBuffer, 0, VertexPositionTexture.SizeInBytes);
			Game.GraphicsDevice.VertexDeclaration = mDecl;

			// render the mesh
			mEffect.Begin(SaveStateMode.None);
			// Every pass of the current technique draws the full indexed grid.
			foreach (EffectPass pass in mEffect.CurrentTechnique.Passes)
			{
				pass.Begin();

				Game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, mNumVertices, 0, mNumTris);

				pass.End();
			}
			mEffect.End();

			Game.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
		}

		/// <summary>
		/// Must be called before UpdateWaterMaps and Draw each frame, since both read the stored
		/// matrix and eye position.
		/// </summary>
		public void SetCamera(Matrix viewProj, Vector3 pos)
		{
			mViewProj = viewProj;
			mViewPos = pos;
		}

		/// <summary>
		/// Clears the reflection map, and normally the refraction map, to the water color before
		/// drawing into them. With renderSimple true the targets are only cleared, so the water
		/// reflects and refracts a plain color.
		/// </summary>
		public void UpdateWaterMaps(GameTime gameTime, bool renderSimple)
		{
			// Culls clockwise faces during the reflection pass because mirroring the scene
			// reverses the winding of its triangles.
			Game.GraphicsDevice.RenderState.CullMode = CullMode.CullClockwiseFace;

			// render the reflection map
			Game.GraphicsDevice.SetRenderTarget(0, mReflectionMap);
			Game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, mOptions.WaterColor, 1.0f, 0);

			// clip plane at height of water (aligned with view vector)
			Vector4 clipPlane = new Vector4(0.0f, 0.0f, -1.0f, 0.0f);
			Matrix worldInvTrans = Matrix.Transpose(Matrix.Invert(mWorld));
			Vector4 planeInWorldSpace = Vector4.Transform(clipPlane, worldInvTrans);

			// clip plane at height of water (aligned with projection vector)
			Matrix spaceInvTrans = Matrix.Transpose(Matrix.Invert(mWorld * mViewProj));
			Vector4 planeInProjSpace = Vector4.Transform(clipPlane, spaceInvTrans);

			Game.GraphicsDevice.ClipPlanes[0].IsEnabled = true;
			Game.GraphicsDevice.ClipPlanes[0].Plane = new Plane(planeInProjSpace);

			if (!renderSimple)
			{
				// filp along the y-axis so objects will be rendered upside-down
				Matrix reflectionMatrix = Matrix.CreateReflection(new Plane(planeInWorldSpace));

				// render scene upside-down (will be reflected)
				if (mDrawFunc != null)
					mDrawFunc(reflectionMatrix);
			}
			Game.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
			Game.GraphicsDevice.ClipPlanes[0].IsEnabled = false;
			// Clipping is disabled and the back buffer restored before either the early return or
			// the refraction pass, so later drawing is unaffected.
			Game.GraphicsDevice.SetRenderTarget(0, null);

			// must grab refraction map from framebuffer
			if (mGrabRefractionFromFB)
				return;

			// render the refraction map (ie. the underwater image)
			Game.GraphicsDevice.SetRenderTarget(0, mRefractionMap);
			Game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, mOptions.WaterColor, 1.0f, 1);

			if (!renderSimple)
			{
				// clip objects above the water
				if (mViewPos.Z > World.Translation.Z)
				{
					clipPlane = new Vector4(0.0f, 0.0f, -1.0f, 0.1f);
					planeInWorldSpace = Vector4.Transform(clipPlane, worldInvTrans);
					planeInProjSpace = Vector4.Transform(clipPlane, spaceInvTrans);
					Game.GraphicsDevice.ClipPlanes[0].IsEnabled = true;
					Game.GraphicsDevice.ClipPlanes[0].Plane = new Plane(planeInProjSpace);
				}

				// render the scene
				if (mUnderwaterDrawFunc != null)
					mUnderwaterDrawFunc(Matrix.Identity);
			}
			// Resets the clip plane and render target again so the main frame draws without
			// clipping.
			Game.GraphicsDevice.ClipPlanes[0].IsEnabled = false;
			Game.GraphicsDevice.SetRenderTarget(0, null);
		}

		/// <summary>
		/// Fetches the targets' textures at draw time, so Draw uses whatever UpdateWaterMaps last
		/// rendered into them.
		/// </summary>
		private void UpdateEffectParams()
		{
			// update effect textures
			mEffect.Parameters["ReflectMap"].SetValue(mReflectionMap.GetTexture());
			mEffect.Parameters["RefractMap"].SetValue(mRefractionMap.GetTexture());

			// update effect parameters
			mEffect.Parameters["WaveMapOffset0"].SetValue(mOptions.WaveMapOffset0);
			mEffect.Parameters["WaveMapOffset1"].SetValue(mOptions.WaveMapOffset1);

			// Combines the world with the view-projection from SetCamera on every draw.
			mEffect.Parameters["WorldViewProj"].SetValue(mWorld * mViewProj);
			mEffect.Parameters["SunPower"].SetValue(mOptions.SunPower);
			mEffect.Parameters["EyePos"].SetValue(mViewPos);
		}

		/// <summary>
		/// Lays out a row-major grid in the XY plane around center, with x running left to right
		/// and y falling from +depth/2 as rows advance. With 3 columns and dx 2, x takes -2, 0 and
		/// 2. Each cell becomes two triangles of six indices.
		/// </summary>
		private void GenTriGrid(int numVertRows, int numVertCols, float dx, float dz,
			Vector3 center, out Vector3[] verts, out int[] indices)
		{
			int numVertices = numVertRows * numVertCols;
			int numCellRows = numVertRows - 1;
			int numCellCols = numVertCols - 1;

			int numTris = numCellRows * numCellCols * 2;

			float width = numCellCols * dx;
			float depth = numCellRows * dz;

			// vertex buffer
			verts = new Vector3[numVertRows * numVertCols];
			float xOffset = -width * 0.5f;
			float yOffset = depth * 0.5f;

			int k = 0;
			for (float i = 0; i < numVertRows; ++i)
			{
				for (float j = 0; j < numVertCols; ++j)
				{
					verts[k] = new Vector3(0.0f, 0.0f, 0.0f);
					verts[k].X = j * dx + xOffset;
					verts[k].Y = -i * dz + yOffset;
					verts[k].Z = 0.0f;

					verts[k] = Vector3.Transform(verts[k], Matrix.CreateTranslation(center));

					++k; // next vertex
				}
			}

			// index buffer
			indices = new int[numTris * 3];

			k = 0;
			for (int i = 0; i < numCellRows; ++i)
			{
				for (int j = 0; j < numCellCols; ++j)
				{
					// For cell 0,0 with 4 columns, the triangles are 0,1,4 and 4,1,5, which share
					// the diagonal from top-right to bottom-left.
					indices[k] = i * numVertCols + j;
					indices[k + 1] = i * numVertCols + j + 1;
					indices[k + 2] = (i + 1) * numVertCols + j;

					indices[k + 3] = (i + 1) * numVertCols + j;
					indices[k + 4] = i * numVertCols + j + 1;
					indices[k + 5] = (i + 1) * numVertCols + j + 1;

					k += 6; // next quad
				}
			}
		}

		private RenderObjects mDrawFunc;
		private RenderObjects mUnderwaterDrawFunc;

		private VertexBuffer mVertexBuffer;
		private IndexBuffer mIndexBuffer;
		private VertexDeclaration mDecl;

		private Effect mEffect;
		private string mEffectAsset;

		private Vector3 mViewPos;
		private Matrix mViewProj;
		private Matrix mWorld;

		// render targets used for reflection and refraction in the water
		private RenderTarget2D mRefractionMap;
		private RenderTarget2D mReflectionMap;

		// textures used as normal maps to produce waves on the surface
		private Texture mWaveMap0;
		private Texture mWaveMap1;
		private WaterOptions mOptions;

		private bool mGrabRefractionFromFB;
		/// <summary>
		/// Vertex and triangle counts set in Initialize and read by Draw for the indexed draw call.
		/// </summary>
		int mNumVertices;
		int mNumTris;
	}
}
