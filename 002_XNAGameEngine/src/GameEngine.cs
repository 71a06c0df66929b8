using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Threading;
using System.Diagnostics;
using Box2D.XNA;

namespace XNAGameEngine
{
	public class GameEngine : Game, IContactListener
	{
		#region Static
		protected static GameEngine engine;
		public static GameEngine Engine { get { return engine; } }
		#endregion

		#region Graphics
		public Matrix projectionMatrix;
		protected ICamera camera = new SimpleCamera();
		protected Matrix viewMatrix;
		protected int overscanX, overscanY;

		public Matrix ViewMatrix { get { return viewMatrix; } }
		public Matrix ProjectionMatrix { get { return projectionMatrix; } }

		protected AudioEngine audioEngine;
		protected WaveBank waveBank;
		protected SoundBank soundBank;
		protected SoundManager soundManager;

		protected GraphicsDeviceManager graphics;
		protected bool fullscreen;
		protected SpriteBatch spriteBatch;
		protected SpriteFont standardFont;
		protected SpriteFont largeFont;
		protected List<Player> players = new List<Player>(); // List of players currently in the game.
		protected Texture2D singleWhitePixelTexture;
		protected Texture2D blankTextureGrid;
		protected bool audioEnabled = true;

		public GraphicsDeviceManager Graphics { get { return graphics; } }
		public SpriteBatch SpriteBatch { get { return spriteBatch; } }

		public Color BackgroundColor { get { return backgroundColor; } set { backgroundColor = value; } }
		protected Color backgroundColor = Color.Black;

		public SpriteFont StandardFont { get { return standardFont; } }
		public SpriteFont LargeFont { get { return largeFont; } }
		public List<Player> Players { get { return players; } }

		public Scene Scene { get { return newScene; } set { scene = value; } }
		protected Scene scene;
		public Scene NewScene { get { return newScene; } set { newScene = value; } }
		protected Scene newScene;
		protected XNAConsole infoDisplay;
		public XNAConsole InfoDisplay { get { return infoDisplay; } }
		protected UserInterface userInterface;
		public UserInterface UserInterface { get { return userInterface; } }
		public bool InfoDisplayVisible { get { return infoDisplayVisible; } set { infoDisplayVisible = value; } }
		protected bool infoDisplayVisible = false;

		protected FPSCounter graphicsFPS = new FPSCounter();

		protected AudioListener audioListener = new AudioListener();
		public ICamera Camera { get { return camera; } set { camera = value; } }
		public AudioListener AudioListener { get { return audioListener; } }

		public SoundManager SoundManager { get { return soundManager; } }

		protected Random random = new Random();
		public Random Random { get { return random; } }
		#endregion

		#region Physics
		protected World physicsWorld;
		protected Body staticWorldBody;
		protected Thread physicsThread;
		protected ManualResetEvent physicsEvent = new ManualResetEvent(false);
		protected bool threadPhysics = true; // Set to thread physics.
		protected bool synchronizePhysics = true; // Physics must be synchronized and the two threads cannot run at the same time.
		protected bool skipPhysicsUpdate = false;
		protected bool isFirstPhysicsFrame = true; // True until the first physics step after starting or resuming.
		public bool IsFirstPhysicsFrame { get { return isFirstPhysicsFrame; } }
		protected float physicsMSElapsed;
		public float PhysicsMSElapsed { get { return physicsMSElapsed; } }
		protected float maxPhysicsFrameMS = 10;
		public World PhysicsWorld { get { return physicsWorld; } }
		public Body StaticWorldBody { get { return staticWorldBody; } }
		protected FPSCounter physicsFPS = new FPSCounter();
		#endregion

		protected GameTime currentGameTime = new GameTime();
		public GameTime CurrentGameTime { get { return currentGameTime; } }

		#region Paused/Control Flow
		public bool Paused { get { return paused; } }
		protected bool paused;
		protected bool pausedByGuide;
		protected bool useGamerServices = true;
		protected bool exiting;
		#endregion

		public Texture2D SingleWhitePixelTexture { get { return singleWhitePixelTexture; } }

		protected volatile bool stopPhysics;
		protected bool physicsStarted;

		public GameEngine(DisplayMode displayMode, bool fullscreen, bool enableMultiSampling) : this(displayMode.Width, displayMode.Height, fullscreen, enableMultiSampling) {		}
		public GameEngine(int displayWidth, int displayHeight, bool fullscreen, bool enableMultiSampling)
		{
			this.fullscreen = fullscreen;
			engine = this;
			graphics = new GraphicsDeviceManager(this);
			graphics.IsFullScreen = fullscreen;
			graphics.PreferMultiSampling = enableMultiSampling;
			graphics.PreferredBackBufferWidth = displayWidth;
			graphics.PreferredBackBufferHeight = displayHeight;
			graphics.SynchronizeWithVerticalRetrace = true;
			graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);
			Content.RootDirectory = "Content";
			// Variable time step: Update and physics receive the real elapsed time, not a fixed
			// interval.
			IsFixedTimeStep = false;

			ResetPhysics();
		}

		protected override void Initialize()
		{
			if (useGamerServices)
			{
				Components.Add(new GamerServicesComponent(this));
			}
			base.Initialize();

			// If the guide is visible, initially pause the game
			if (Guide.IsVisible)
			{
				paused = pausedByGuide = true;
			}
		}

		/// <summary>
		/// Runs only when multisampling is wanted. It picks four samples if the adapter supports
		/// them at the current display format, falls back to two, and otherwise leaves the settings
		/// unchanged. Quality is always set to 0.
		/// </summary>
		private void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
		{
			if (!graphics.PreferMultiSampling)
				return;

			GraphicsAdapter graphicsAdapter = e.GraphicsDeviceInformation.Adapter;
			SurfaceFormat format = graphicsAdapter.CurrentDisplayMode.Format;
			int multiSampleQuality;
			if (graphicsAdapter.CheckDeviceMultiSampleType(DeviceType.Hardware, format, false, MultiSampleType.FourSamples, out multiSampleQuality))
			{
				e.GraphicsDeviceInformation.PresentationParameters.MultiSampleQuality = 0;
				e.GraphicsDeviceInformation.PresentationParameters.MultiSampleType = MultiSampleType.FourSamples;
			}
			else if (graphicsAdapter.CheckDeviceMultiSampleType(DeviceType.Hardware, format, false, MultiSampleType.TwoSamples, out multiSampleQuality))
			{
				e.GraphicsDeviceInformation.PresentationParameters.MultiSampleQuality = 0;
				e.GraphicsDeviceInformation.PresentationParameters.MultiSampleType = MultiSampleType.TwoSamples;
			}
		}

		/// <summary>
		/// Returns the supported mode with the exact size, or the adapter's current mode when none
		/// matches.
		/// </summary>
		protected static DisplayMode FindDisplayMode(int width, int height)
		{
			foreach (DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
				if (mode.Width == width && mode.Height == height)
					return mode;

			return GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
		}

		/// <summary>
		/// Load your graphics content.
		/// </summary>
		protected override void LoadContent()
		{
			// The current scene and the pending scene start out as the same instance.
			scene = newScene = new Scene();

			if (audioEnabled)
			{
				audioEngine = new AudioEngine(@"Content\Audio\Audio.xgs");
				waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");
				soundBank = new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");

				audioListener.Up = Vector3.Up;

				soundManager = new SoundManager(audioEngine, soundBank, audioListener);
			}

			spriteBatch = new SpriteBatch(GraphicsDevice);

			standardFont = Content.Load<SpriteFont>(@"Fonts\Standard");
			largeFont = Content.Load<SpriteFont>(@"Fonts\Large");

			singleWhitePixelTexture = TextureGen.CreateSinglePixelTexture(graphics.GraphicsDevice, Color.White);
			blankTextureGrid = TextureGen.CreateGridTexture(graphics.GraphicsDevice, 5, 9, 9, Color.Gray, Color.Black);

			ControllerButtonImages.LoadContent();

			// The margin is the larger of the title-safe inset and 5% of the viewport. For
			// example, on a 1280x720 viewport with a zero inset, the margins are 64 and 36.
			overscanX = Math.Max(GraphicsDevice.Viewport.TitleSafeArea.Left, (int)(GraphicsDevice.Viewport.Width * 0.05f));
			overscanY = Math.Max(GraphicsDevice.Viewport.TitleSafeArea.Top, (int)(GraphicsDevice.Viewport.Height * 0.05f));

			infoDisplay = new XNAConsole(overscanX, overscanY, spriteBatch, standardFont, Color.White);
			// The interface area is the viewport minus the margin on each side, for example
			// 1152x648 for 1280x720.
			userInterface = new UserInterface(this.overscanX, overscanY, GraphicsDevice.Viewport.Width - overscanX * 2, GraphicsDevice.Viewport.Height - overscanY * 2);

			projectionMatrix = this.Camera.GetProjectionMatrix();
		}

		public void AddPlayer(Player player)
		{
			players.Add(player);
		}

		protected override void OnExiting(object sender, EventArgs args)
		{
			if (audioEnabled)
				soundManager.StopAllSounds();
			exiting = true;

			if (physicsThread != null)
				this.StopPhysics();

			base.OnExiting(sender, args);
		}

		/// <summary>
		/// UnloadContent will be called once per game and is the place to unload
		/// all content.
		/// </summary>
		protected override void UnloadContent()
		{
		}

		/// <summary>
		/// The constructor sets the static engine field before calling this, because the static
		/// body is created through Engine.PhysicsWorld. The engine registers itself as the contact
		/// listener, so every body's user data must be a PolygonBody, or the casts in the contact
		/// callbacks throw.
		/// </summary>
		protected void ResetPhysics()
		{
			physicsWorld = new World(Vector2.Zero, true);
			physicsWorld.ContactListener = this;
			var bodyDef = new BodyDef();
			bodyDef.type = BodyType.Static;
			this.staticWorldBody = Engine.PhysicsWorld.CreateBody(bodyDef);
		}

		/// <summary>
		/// Physics runs on its own thread only when threadPhysics is set. Otherwise Update steps
		/// the world once per frame.
		/// </summary>
		protected void StartPhysics()
		{
			physicsStarted = true;
			stopPhysics = false;
			isFirstPhysicsFrame = true;
			if (threadPhysics)
			{
				physicsThread = new Thread(new ThreadStart(PhysicsRun));
				physicsThread.Start();
			}
		}
		/// <summary>
		/// The stop flag is set before the event, so that a thread blocked in WaitOne wakes up,
		/// finishes its loop, sees stopPhysics and exits, and Join returns. Must only be called
		/// while a physics thread exists.
		/// </summary>
		protected void StopPhysics()
		{
			stopPhysics = true;
			if (synchronizePhysics)
			{
				physicsEvent.Set();
			}
			physicsThread.Join();
			physicsThread = null;
			physicsWorld = null;
		}

		/// <summary>
		/// Body of the physics thread, which runs until stopPhysics is set. While paused it polls
		/// every 10 ms and restarts the timer, so the paused time is never fed into a step.
		/// </summary>
		private void PhysicsRun()
		{
			Thread.CurrentThread.SetProcessorAffinity(3);
			Stopwatch timer = new Stopwatch();
			timer.Start();
			while (!stopPhysics)
			{
				if (this.paused)
				{
					Thread.Sleep(10);
					timer.Reset(); timer.Start();
					continue;
				}
				
				// In synchronized mode each step waits for Draw to set the event. This gives at
				// most one physics step per drawn frame, and the step runs after that frame's
				// drawing.
				if (synchronizePhysics)
				{
					physicsEvent.WaitOne();
					physicsEvent.Reset();
				}

				// Example: 150,000 ticks over 10,000 ticks per ms gives 15 ms. That is above
				// maxPhysicsFrameMS of 10, so the step is 10 ms instead.
				float elapsedMS = timer.Elapsed.Ticks / (float)TimeSpan.TicksPerMillisecond;
				if (elapsedMS > maxPhysicsFrameMS) // If the physics takes too long, step by the longest allowed time
					elapsedMS = maxPhysicsFrameMS;

				timer.Reset(); timer.Start();
				if (physicsStarted)
					this.UpdatePhysics(elapsedMS);
				// Cleared after the first step following a start or resume, so that code reading
				// IsFirstPhysicsFrame sees it true for exactly that step.
				isFirstPhysicsFrame = false;
			}
		}

		protected void UpdatePhysics(float msElapsed)
		{
			physicsMSElapsed = msElapsed;
			physicsFPS.RegisterFrame(msElapsed);
			UpdatePhysicsEngine(msElapsed);
		}

		protected virtual void UpdatePhysicsEngine(float msElapsed)
		{
			// Converts milliseconds to the seconds Box2D expects, for example 16 ms becomes 0.016
			// s, and uses 10 velocity and 10 position iterations.
			physicsWorld.Step(msElapsed * 0.001f, 10, 10);
		}

		/// <summary>
		/// Both bodies are notified, each receiving the other as its partner, so neither side has
		/// to check whether it was fixture A or fixture B.
		/// </summary>
		public void BeginContact(Contact contact)
		{
			PolygonBody bodyA = (PolygonBody)contact.GetFixtureA().GetBody().GetUserData();
			PolygonBody bodyB = (PolygonBody)contact.GetFixtureB().GetBody().GetUserData();
			bodyA.BeginContact(contact, bodyB);
			bodyB.BeginContact(contact, bodyA);
		}

		public void EndContact(Contact contact)
		{
			PolygonBody bodyA = (PolygonBody)contact.GetFixtureA().GetBody().GetUserData();
			PolygonBody bodyB = (PolygonBody)contact.GetFixtureB().GetBody().GetUserData();
			bodyA.EndContact(contact, bodyB);
			bodyB.EndContact(contact, bodyA);
		}

		public void PostSolve(Contact contact, ref ContactImpulse impulse)
		{
			PolygonBody bodyA = (PolygonBody)contact.GetFixtureA().GetBody().GetUserData();
			PolygonBody bodyB = (PolygonBody)contact.GetFixtureB().GetBody().GetUserData();
			bodyA.HandleCollision(contact, bodyB, ref impulse);
			bodyB.HandleCollision(contact, bodyA, ref impulse);
		}

		public void PreSolve(Contact contact, ref Manifold oldManifold)
		{

		}

		protected virtual void ReturnedFromGuide()
		{
			this.Resume();
		}

		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			if (audioEnabled)
				audioEngine.Update();
			
			if (useGamerServices)
			{
				// If we are visible, but the game is not paused then pause due to the Guide.
				if (Guide.IsVisible)
				{
					if (!this.paused)
					{
						this.Pause();
						pausedByGuide = true;
					}
					return;
				}

				// If we were paused by the guide then call the "ReturnedFromGuide" method to let derived classes deal with however
				// they would like to handle a restart from the Guide.
				if (pausedByGuide)
				{
					ReturnedFromGuide();
					pausedByGuide = false;
				}
			}

			// VertexBuffer vertices[0] stream does not finish because a vertex buffer source is still set.
			// We could have modified the code to only enable the bounding box vertex buffer while in use, however,
			// since the debugging path (editor) has to always set it, it can be a convenience to always set it early
			// in the update call so that ALL DrawablePrimtive instances work out of the box.
			Engine.Graphics.GraphicsDevice.Vertices[0].SetSource(null, 0, 0);

			currentGameTime = gameTime;

			CheckInput();

			// Get the time elapsed between frames (in milliseconds)
			float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

			// Update each player
			foreach (Player player in players)
			{
				if (player.IsActive)
				{
					player.Update(elapsed);
				}
			}

			userInterface.Update(elapsed);

			camera.Update(elapsed);

			// The listener follows the camera in x and y at a fixed height of 30.
			if (audioEnabled)
				AudioListener.Position = new Vector3(camera.CameraPosition.X, camera.CameraPosition.Y, 30);

			viewMatrix = camera.GetViewMatrix();

			if (!threadPhysics)
			{
				// Same cap as on the physics thread. A frame longer than 10 ms is stepped as 10 ms,
				// so a long hitch does not produce one large step.
				if (elapsed > maxPhysicsFrameMS) // If the physics takes too long, step by the longest allowed time
					elapsed = maxPhysicsFrameMS;
				this.UpdatePhysics(elapsed);
			}
		}

		/// <summary>
		/// Pause the game.
		/// </summary>
		/// <returns>True if the game is now paused, otherwise false if the game is already paused.</returns>
		public virtual bool Pause()
		{
			if (paused)
				return false;
			paused = true;
			return true;
		}

		/// <summary>
		/// Resume the game.
		/// </summary>
		/// <returns>True if the game is now running, otherwise false if the game was already running.</returns>
		public virtual bool Resume()
		{
			if (!paused)
				return false;
			paused = false;
			isFirstPhysicsFrame = true;
			return true;
		}


		void CheckInput()
		{
		}

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime)
		{
			graphicsFPS.RegisterFrame((float)gameTime.ElapsedGameTime.TotalMilliseconds);

			graphics.GraphicsDevice.Clear(backgroundColor);

			// Blending is switched off before DrawScene, which turns it back on with source-alpha
			// blending for its own drawing.
			graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
			DrawScene();

			// SaveState restores the device states changed by sprite drawing, so 3D drawing in
			// later frames is not affected.
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

			DrawSprites(spriteBatch);
		
			spriteBatch.End();
			base.Draw(gameTime);

			// Releases the physics thread for one step after this frame is drawn. Without this, a
			// synchronized physics thread would block forever.
			if (physicsThread != null && threadPhysics)
			{
				if (synchronizePhysics)
				{
					physicsEvent.Set();
				}
			}
		}

		protected virtual void DrawScene()
		{
			Graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
			Graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
			Graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

			// The scene is rebuilt every frame from active players and from AddDrawablesToScene,
			// which derived classes override.
			scene.Clear();
			foreach (Player player in players)
			{
				if (player.IsActive)
				{
					player.AddDrawablesToScene(scene);
				}
			}

			this.AddDrawablesToScene(scene);
			
			scene.DrawObjects(ref viewMatrix, ref projectionMatrix);
		}

		protected virtual void DrawSprites(SpriteBatch spriteBatch)
		{
			if (infoDisplayVisible)
			{
				// A translucent dark backdrop sized to the overscan margin plus 310x130 pixels,
				// covering the two statistics lines.
				spriteBatch.Draw(Engine.SingleWhitePixelTexture, Vector2.Zero, new Rectangle(0, 0, overscanX + 310, overscanY + 130), new Color(10, 10, 10, 150), 0, Vector2.Zero, 1, SpriteEffects.None, 1);
				infoDisplay.Clear();
				// Each line shows the average rate, then the rate of the longest frame.
				infoDisplay.AddLine("GFPS: " + string.Format("{0:0.0}", graphicsFPS.AverageFPS) + "/" + string.Format("{0:0.0}", graphicsFPS.LongestFPS));
				infoDisplay.AddLine("PFPS: " + string.Format("{0:0.0}", physicsFPS.AverageFPS) + "/" + string.Format("{0:0.0}", physicsFPS.LongestFPS));
				infoDisplay.Render();
			}
			userInterface.Draw(spriteBatch);
		}

		protected virtual void AddDrawablesToScene(Scene scene)
		{
		}

		public Vector3 Project(Vector3 worldVector)
		{
			return this.Graphics.GraphicsDevice.Viewport.Project(worldVector, this.projectionMatrix, this.viewMatrix, Matrix.Identity);
		}
		public Vector2 Project(Vector2 worldVector)
		{
			// The 2D world point is placed at z = 1 before projecting. The overload taking a
			// height uses that height instead.
			Vector3 v = this.Graphics.GraphicsDevice.Viewport.Project(new Vector3(worldVector, 1), this.projectionMatrix, this.viewMatrix, Matrix.Identity);
			return new Vector2(v.X, v.Y);
		}
		public Vector2 Project(Vector2 worldVector, float height)
		{
			Vector3 v = this.Graphics.GraphicsDevice.Viewport.Project(new Vector3(worldVector, height), this.projectionMatrix, this.viewMatrix, Matrix.Identity);
			return new Vector2(v.X, v.Y);
		}
		public Vector3 UnProject(Vector3 screenVector)
		{
			return this.Graphics.GraphicsDevice.Viewport.Unproject(screenVector, this.projectionMatrix, this.viewMatrix, Matrix.Identity);
		}

		public Vector2 UnProject(Vector2 screenVector)
		{
			// The screen point is unprojected at depth 1.
			Vector3 v = this.Graphics.GraphicsDevice.Viewport.Unproject(new Vector3(screenVector, 1), this.projectionMatrix, this.viewMatrix, Matrix.Identity);
			return new Vector2(v.X, v.Y);
		}

		/// <summary>
		/// Expects a name relative to Content\Textures without an extension. A missing .xnb file
		/// yields the grey grid texture instead of an exception.
		/// </summary>
		public Texture2D LoadTexture(string textureName)
		{
			if (System.IO.File.Exists(System.IO.Path.Combine(System.IO.Path.Combine(Content.RootDirectory, "Textures"), textureName) + ".xnb"))
				return Content.Load<Texture2D>(@"Textures\" + textureName);
			return blankTextureGrid;
		}

		/// <summary>
		/// Three white-tinted directional lights at strengths 0.5, 0.2 and 0.05, each tilted
		/// slightly along negative z. All are normalized, so only their direction matters.
		/// </summary>
		public virtual void SetupDirectionalLighting(BasicEffect shaderEffect)
		{
			shaderEffect.LightingEnabled = true;
			shaderEffect.DiffuseColor = new Vector3(1, 1, 1);
			shaderEffect.SpecularColor = new Vector3(1, 1, 1);
			shaderEffect.SpecularPower = 10;
			shaderEffect.AmbientLightColor = new Vector3(1, 1, 1);
			float lighting = 0.5f;
			shaderEffect.DirectionalLight0.Enabled = true;
			shaderEffect.DirectionalLight0.DiffuseColor = new Vector3(lighting, lighting, lighting);
			shaderEffect.DirectionalLight0.SpecularColor = new Vector3(lighting, lighting, lighting);
			shaderEffect.DirectionalLight0.Direction = Vector3.Normalize(new Vector3(1, 1, -0.2f));

			lighting = 0.2f;
			shaderEffect.DirectionalLight1.Enabled = true;
			shaderEffect.DirectionalLight1.DiffuseColor = new Vector3(lighting, lighting, lighting);
			shaderEffect.DirectionalLight1.SpecularColor = new Vector3(lighting, lighting, lighting);
			shaderEffect.DirectionalLight1.Direction = Vector3.Normalize(new Vector3(-1, 1, -0.2f));

			lighting = 0.05f;
			shaderEffect.DirectionalLight2.Enabled = true;
			shaderEffect.DirectionalLight2.DiffuseColor = new Vector3(lighting, lighting, lighting);
			shaderEffect.DirectionalLight2.SpecularColor = new Vector3(lighting, lighting, lighting);
			shaderEffect.DirectionalLight2.Direction = Vector3.Normalize(new Vector3(1, -1, -0.2f));
		}
	}
}
