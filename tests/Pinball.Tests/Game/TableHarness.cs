using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

namespace Pinball.Tests
{
	/// <summary>
	/// A started game of a given type, real-time running for the physics thread, the game's private
	/// state and ball placement through the physics dispatcher.
	/// </summary>
	internal static class TableHarness
	{
		/// <summary>
		/// Main menu, then the game's StartGame; returns once the first ball waits on the plunger.
		/// Avatar Classic runs in trial; the other types need the full game.
		/// </summary>
		internal static PinballGame StartGame(EGameType type, string storageRoot = null)
		{
			PinballGame game = GameHarness.StartToMainMenu(type == EGameType.AvatarClassic, storageRoot);
			Seen.Clear();
			game.StartGame(type);
			Run(game, () => !game.Player.Body.Drained && Get<bool>(game, "plungerEnabled"), 3000);
			return game;
		}

		/// <summary>
		/// Every screen line shown while Run ticked, since StartGame.
		/// </summary>
		internal static readonly System.Collections.Generic.HashSet<string> Seen = new System.Collections.Generic.HashSet<string>();

		/// <summary>
		/// Ticks in real time (the physics runs on its own thread) until the condition holds or ms
		/// have passed; returns the condition.
		/// </summary>
		internal static bool Run(PinballGame game, Func<bool> condition, int ms)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!condition() && clock.ElapsedMilliseconds < ms)
			{
				Thread.Sleep(5);
				game.Tick();
				Seen.UnionWith(TextScreen.LastFrame);
			}
			return condition();
		}

		internal static void Wait(PinballGame game, int ms)
		{
			Run(game, () => false, ms);
		}

		/// <summary>
		/// Puts the ball at a place with a velocity, on the physics thread, and waits until it is there.
		/// </summary>
		internal static void Place(PinballGame game, Ragdoll ball, Vector2 position, Vector2 velocity)
		{
			bool done = false;
			game.PhysicsDispatcher.Dispatch(() =>
			{
				ball.ClearActivity();
				ball.SetPosition(position);
				foreach (IRagdollBody body in ball.Bodies)
					body.PhysicsBody.SetLinearVelocity(velocity);
				done = true;
			});
			Assert.True(Run(game, () => done, 2000));
		}

		internal static Vector2 Position(Ragdoll ball)
		{
			return ball.BodyBody.PhysicsBody.Position;
		}

		internal static T Get<T>(object owner, string field)
		{
			return (T)Field(owner, field).GetValue(owner);
		}

		internal static void Set(object owner, string field, object value)
		{
			Field(owner, field).SetValue(owner, value);
		}

		static FieldInfo Field(object owner, string field)
		{
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (info != null)
					return info;
			}
			throw new MissingFieldException(owner.GetType().Name, field);
		}
	}
}
