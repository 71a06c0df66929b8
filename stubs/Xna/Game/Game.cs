// Stand-in for XNA Framework 3.1: Game, the real game loop.
// Run: creates the (pretend) device, calls Initialize (components, then LoadContent), starts the
// terminal pad reader, then loops Update/Draw with a real GameTime, paced to about 60 frames a
// second, until Exit. The exit is finished at the end of the current frame: OnExiting, then
// UnloadContent. After each Draw the strings drawn are printed (see TextScreen).
// Tests use the internal Tick() (one frame with the real elapsed time, no sleeping) or
// Tick(TimeSpan) (one frame with a given elapsed time) instead of Run.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
	public class Game : IDisposable
	{
		// One frame at 60 frames a second.
		internal static readonly TimeSpan FrameTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

		private ContentManager content;
		private readonly GameComponentCollection components = new GameComponentCollection();
		private readonly Stopwatch clock = new Stopwatch();
		private TimeSpan lastFrameClock;
		private TimeSpan totalGameTime;
		private bool started;
		private bool inFrame;
		private bool running;
		private volatile bool exitRequested;
		private bool exited;
		private bool disposed;

		public Game()
		{
			content = new ContentManager(new GameServiceProvider(this));
			IsFixedTimeStep = true;
		}

		// Set by the GraphicsDeviceManager constructor.
		internal GraphicsDeviceManager GraphicsDeviceManager { get; set; }

		public ContentManager Content
		{
			get { return content; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				content = value;
			}
		}

		public GameComponentCollection Components
		{
			get { return components; }
		}

		public GraphicsDevice GraphicsDevice
		{
			get { return GraphicsDeviceManager == null ? null : GraphicsDeviceManager.GraphicsDevice; }
		}

		// When true every frame reports 1/60 s; when false (the game's choice) the real elapsed time.
		public bool IsFixedTimeStep { get; set; }

		// True once Exit has been asked for (for tests).
		internal bool ExitRequested
		{
			get { return exitRequested; }
		}

		// True once OnExiting and UnloadContent have run (for tests).
		internal bool HasExited
		{
			get { return exited; }
		}

		protected virtual void Initialize()
		{
			List<IGameComponent> snapshot = new List<IGameComponent>(components);
			foreach (IGameComponent component in snapshot)
				component.Initialize();
			components.InitializeOnAdd = true;
			LoadContent();
		}

		protected virtual void LoadContent()
		{
		}

		protected virtual void UnloadContent()
		{
		}

		protected virtual void Update(GameTime gameTime)
		{
			List<IGameComponent> snapshot = new List<IGameComponent>(components);
			foreach (IGameComponent component in snapshot)
			{
				GameComponent updateable = component as GameComponent;
				if (updateable != null)
					updateable.Update(gameTime);
			}
		}

		protected virtual void Draw(GameTime gameTime)
		{
			List<IGameComponent> snapshot = new List<IGameComponent>(components);
			foreach (IGameComponent component in snapshot)
			{
				DrawableGameComponent drawable = component as DrawableGameComponent;
				if (drawable != null)
					drawable.Draw(gameTime);
			}
		}

		protected virtual void OnExiting(object sender, EventArgs args)
		{
		}

		// Asks the loop to stop. Inside a frame (or while Run is looping) the exit finishes when the
		// frame ends; otherwise OnExiting and UnloadContent run at once.
		public void Exit()
		{
			exitRequested = true;
			if (started && !inFrame && !running)
				FinishExit();
		}

		public void Run()
		{
			EnsureStarted();
			TerminalPad.Start();
			running = true;
			try
			{
				lastFrameClock = clock.Elapsed;
				TimeSpan nextFrame = lastFrameClock + FrameTime;
				while (!exitRequested)
				{
					TimeSpan now = clock.Elapsed;
					TimeSpan elapsed = IsFixedTimeStep ? FrameTime : now - lastFrameClock;
					lastFrameClock = now;
					RunFrame(elapsed);

					// Pace to about 60 frames a second; if far behind, stop trying to catch up.
					TimeSpan wait = nextFrame - clock.Elapsed;
					if (wait > TimeSpan.Zero)
						Thread.Sleep(wait);
					else if (wait < -FrameTime)
						nextFrame = clock.Elapsed;
					nextFrame += FrameTime;
				}
			}
			finally
			{
				running = false;
			}
			FinishExit();
		}

		// One frame with the real time elapsed since the previous frame (or since Initialize); never
		// sleeps. Initialises the game first if needed. Does nothing after the game has exited.
		internal void Tick()
		{
			if (exited)
				return;
			EnsureStarted();
			TimeSpan now = clock.Elapsed;
			TimeSpan elapsed = IsFixedTimeStep ? FrameTime : now - lastFrameClock;
			lastFrameClock = now;
			RunFrame(elapsed);
		}

		// One frame that reports the given elapsed time (tests that need timers to run out).
		internal void Tick(TimeSpan elapsed)
		{
			if (exited)
				return;
			EnsureStarted();
			lastFrameClock = clock.Elapsed;
			RunFrame(elapsed);
		}

		private void EnsureStarted()
		{
			if (started)
				return;
			started = true;
			if (GraphicsDeviceManager != null)
				GraphicsDeviceManager.CreateDevice();
			Initialize();
			clock.Start();
			lastFrameClock = clock.Elapsed;
		}

		private void RunFrame(TimeSpan elapsed)
		{
			if (exited)
				return;
			if (exitRequested)
			{
				FinishExit();
				return;
			}
			totalGameTime += elapsed;
			GameTime gameTime = new GameTime(totalGameTime, elapsed);
			inFrame = true;
			try
			{
				TextScreen.BeginFrame();
				Update(gameTime);
				if (!exitRequested)
				{
					Draw(gameTime);
					TextScreen.EndFrame();
				}
			}
			finally
			{
				inFrame = false;
			}
			if (exitRequested)
				FinishExit();
		}

		private void FinishExit()
		{
			if (exited)
				return;
			exited = true;
			OnExiting(this, EventArgs.Empty);
			UnloadContent();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
				return;
			disposed = true;
			if (disposing)
			{
				foreach (IGameComponent component in components)
				{
					IDisposable disposable = component as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}
				if (content != null)
					content.Unload();
			}
		}

		// The service provider handed to the ContentManager: it knows the graphics device.
		private sealed class GameServiceProvider : IServiceProvider
		{
			private readonly Game game;

			internal GameServiceProvider(Game game)
			{
				this.game = game;
			}

			public object GetService(Type serviceType)
			{
				if (serviceType == typeof(GraphicsDeviceManager))
					return game.GraphicsDeviceManager;
				if (serviceType == typeof(GraphicsDevice))
					return game.GraphicsDevice;
				return null;
			}
		}
	}
}
