/*
 * Drives a bare GameEngine subclass frame by frame with GameHarness.Frame to check its loop. The
 * tests cover physics moving a body whether it is stepped on its own thread or in Update, a run
 * and exit with audio off, SoundManager restarting named cues that have ended, an idle set
 * replaying a finished animation, orbiting bodies moving along their orbits, and an orbit turning
 * backwards. Stop ends an engine with Exit, one more Tick, then Dispose.
 */
using System;
using System.Threading;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;
using Xunit;

namespace Pinball.Tests
{
	public class EngineLoopTests
	{
		/// <summary>
		/// The bare engine, with physics on its own thread (one step per drawn frame) or in Update.
		/// </summary>
		class LoopEngine : GameEngine
		{
			internal LoopEngine(bool threaded, bool audio) : base(640, 480, false, false)
			{
				threadPhysics = threaded;
				audioEnabled = audio;
			}

			/// <summary>
			/// Moved calls this only for the threaded engine, after the body has its velocity.
			/// </summary>
			internal void Start()
			{
				StartPhysics();
			}
		}

		static void Stop(LoopEngine engine)
		{
			engine.Exit();
			engine.Tick(GameHarness.Frame);
			engine.Dispose();
		}

		/// <summary>
		/// Half a second of frames at about 60 a second; returns how far a body sent off at 10 units
		/// a second has gone.
		/// </summary>
		static float Moved(bool threaded)
		{
			LoopEngine engine = new LoopEngine(threaded, true);
			engine.Tick(GameHarness.Frame);
			Body body = engine.PhysicsWorld.CreateBody(new BodyDef { type = BodyType.Dynamic });
			body.CreateFixture(new CircleShape { _radius = 1 }, 1);
			body.SetLinearVelocity(new Vector2(10, 0));
			if (threaded)
				engine.Start();
			for (int i = 0; i < 30; i++)
			{
				// 17 ms of real time per frame is about one frame at 60 a second, so the physics
				// thread, which steps once per drawn frame, has time to run; 30 frames span about
				// half a second.
				if (threaded)
					Thread.Sleep(17);
				engine.Tick(GameHarness.Frame);
			}
			Stop(engine);
			return body.Position.X;
		}

		[Fact]
		public void PhysicsMovesBodiesAtSixtyFramesASecondOnItsThreadOrInUpdate()
		{
			// A body moving freely goes 10 × 0.5 = 5 units, so 0.5 only asks that each kind of
			// loop moved it.
			Assert.True(Moved(true) > 0.5f);
			Assert.True(Moved(false) > 0.5f);
		}

		[Fact]
		public void AnEngineWithAudioDisabledRunsAndExits()
		{
			LoopEngine engine = new LoopEngine(false, false);
			engine.Tick(GameHarness.Frame);
			engine.Tick(GameHarness.Frame);
			Stop(engine);
		}

		[Fact]
		public void ANamedSoundWhoseCueHasEndedCanBeStartedAgainAndStopped()
		{
			AudioEngine audio = new AudioEngine("Audio.xgs");
			SoundManager sounds = new SoundManager(audio, new SoundBank(audio, "Sound Bank.xsb"), new AudioListener());
			// Each cue ends by itself, as a cue that has played through does, and stays tracked.
			sounds.StartSound("Comparsa").Stop(AudioStopOptions.AsAuthored);
			// Started again by name after its first cue has ended.
			sounds.StartSound("Comparsa");
			sounds.StartSound("Tap", Vector2.Zero).Stop(AudioStopOptions.AsAuthored);
			sounds.StartSound("Tap", Vector2.One);
			sounds.StopSound("Comparsa", AudioStopOptions.AsAuthored);
			sounds.StopSound("Tap", AudioStopOptions.AsAuthored);
			// The StopSound calls must reach the second cues, not only the ones that ended.
			Assert.False(sounds.IsPlaying("Comparsa") || sounds.IsPlaying("Tap"));
		}

		[Fact]
		public void AFinishedIdleAnimationPlaysAgainWhenTheSetPicksItAgain()
		{
			// The idle set draws from Engine.Random.
			new LoopEngine(false, true);
			AvatarModel model = new AvatarModel();
			model.Avatar = new Avatar();
			model.Avatar.GenerateNewAvatar();
			IAvatarAnimation wave = new StockAvatarAnimation(AvatarAnimationPreset.Wave);
			model.IdleAnimationSet = new AvatarIdleAnimationSet();
			// As the only entry, the wave is the one the set can pick.
			model.IdleAnimationSet.AddAnimation(wave, 1);
			model.TriggerIdleAnimation(true);
			// The 3000 ms are expected to run the wave to its end; the assert then wants exactly
			// the last 1000 ms, so the replay must start from zero and the 16 ms frame must not
			// count toward it.
			model.Update(3000);
			model.Update(16);
			model.Update(1000);
			Assert.Equal(TimeSpan.FromSeconds(1), wave.CurrentPosition);
		}

		/// <summary>
		/// Hands out small square bodies, as a table's pool would.
		/// </summary>
		class BodyPool : SceneObjectPool<DrawablePolygonBody>
		{
			protected override DrawablePolygonBody CreateObject()
			{
				return new DrawablePolygonBody(Util.GenerateRectangleVertices(2, 2), 0, Color.White, true, false);
			}
		}

		[Fact]
		public void BodiesSetInOrbitMoveAcrossTheLineToTheBodyTheyCircle()
		{
			LoopEngine engine = new LoopEngine(false, true);
			engine.Tick(GameHarness.Frame);
			DrawablePolygonBody sun = new DrawablePolygonBody(Util.GenerateRectangleVertices(20, 20), 0, Color.White, true, false);
			sun.Position = new Vector2(500, 300);
			engine.Scene.NamedObjects.Add("Sun", sun);
			OrbitalObjectCollection<DrawablePolygonBody, VectorModelInitializer> orbits = new OrbitalObjectCollection<DrawablePolygonBody, VectorModelInitializer>();
			orbits.ObjectPool = new BodyPool();
			orbits.OrbitBodyName = "Sun";
			// 3 bands × 1 object per band gives three bodies around the body named Sun.
			orbits.NumBands = 3;
			orbits.ObjectsPerBand = 1;
			orbits.Init(true);
			Vector2[] start = orbits.Objects.ConvertAll(o => ((DrawablePolygonBody)o).Position).ToArray();
			engine.Tick(GameHarness.Frame);
			for (int i = 0; i < start.Length; i++)
			{
				Vector2 outward = start[i] - sun.Position;
				Vector2 moved = ((DrawablePolygonBody)orbits.Objects[i]).Position - start[i];
				outward.Normalize();
				moved.Normalize();
				// Unit vectors whose dot is within 0.05 of zero are within about 3° of
				// perpendicular (acos 0.05 ≈ 87.1°), so each body moved along its orbit, not
				// toward or away from the sun.
				Assert.Equal(0, Vector2.Dot(outward, moved), 0.05);
			}
			Stop(engine);
		}

		[Fact]
		public void AnOrbitTurningBackwardsStaysOnItsCourse()
		{
			OrbitalPosition orbit = new OrbitalPosition();
			orbit.Radius = 100;
			orbit.RotationalVelocity = -1;
			// 3000 steps of 16 ms; the asserts put angle zero at (0, 100), with X from the sine
			// and Y from the cosine, and allow 0.1 units of drift.
			for (int i = 0; i < 3000; i++)
				orbit.Update(16);
			// 48 s at -1 radian a second.
			Assert.Equal(100 * Math.Sin(-48), orbit.Position.X, 0.1);
			Assert.Equal(100 * Math.Cos(-48), orbit.Position.Y, 0.1);
		}
	}
}
