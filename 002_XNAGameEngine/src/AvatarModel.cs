/*
 * Places an avatar on a 2D position and rotation at depth z, plays animations on it, and
 * cross-fades from one animation to the next. TriggerAnimation either swaps the animation in at
 * once or stores it as blendAnimation. Update then advances a blend clock and, for blendMS
 * milliseconds, mixes both poses into blendBones; Draw hands that mixed pose to the avatar in
 * place of the current animation's bones. When a non-looping animation ends and no blend is
 * running, Update blends into a pick from IdleAnimationSet, so idle motions chain on their own.
 * Nothing advances until the avatar has loaded.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace XNAGameEngine
{
	public class AvatarModel : ObjectPosition2D, IDrawableModel
	{
		protected Avatar avatar;
		protected float z;
		
		public Avatar Avatar
		{
			get { return avatar; }
			set
			{
				avatar = value;
			}
		}
		
		protected float scale = 1;
		
		public float Scale
		{
			get { return scale; }
			set { scale = value; }
		}
		
		public float Z
		{
			get { return z; }
			set { z = value; }
		}
		
		protected IAvatarAnimation avatarAnimation;
		protected IAvatarAnimation blendAnimation;

		#region Bone matrices
		protected Matrix[] blendBones = new Matrix[AvatarRenderer.BoneCount];
		#endregion
		
		#region Blending period
		private float blendMSSofar = 0;
		/// <summary>
		/// A blend lasts 250 ms of elapsed Update time, whatever the frame rate.
		/// </summary>
		private float blendMS = 250;
		#endregion

		private bool loopPlay;
		private bool newLoopPlay;

		private AvatarIdleAnimationSet idleAnimationSet = null;
		private bool animationIsIdle;

		public AvatarModel()
		{
			// avatarAnimation starts out non-null; Update and Draw read it without a null check.
			avatarAnimation = new StockAvatarAnimation(AvatarAnimationPreset.Wave);
		}

		public void Update(float msElapsed)
		{
			if (avatar != null && avatar.IsLoaded)
			{
				TimeSpan elapsed = TimeSpan.FromMilliseconds(msElapsed);

				float blendRateNorm = 0;

				if (blendAnimation != null)
				{
					blendMSSofar += msElapsed;

					// After 100 ms, blendRateNorm is 100 / 250 = 0.4. At 1 or more the target
					// takes over in this same call, so the mixing step below is skipped.
					blendRateNorm = blendMSSofar / blendMS;

					if (blendRateNorm >= 1)
					{
						avatarAnimation = blendAnimation;
						loopPlay = newLoopPlay;
						blendAnimation = null;
					}
				}

				if (blendAnimation != null)
				{
					//Update both animatiopns
					blendAnimation.Update(elapsed, true);

					// The source pose is read before avatarAnimation is advanced further down, so
					// the mix uses its pose from the previous step.
					System.Collections.ObjectModel.ReadOnlyCollection<Matrix> bonesToLerpFrom = avatarAnimation.BoneTransforms;
					System.Collections.ObjectModel.ReadOnlyCollection<Matrix> bonesToLerpTo = blendAnimation.BoneTransforms;

					Quaternion quatLerpedBone;
					Quaternion quatLerpFromBone;
					Quaternion quatLerpToBone;

					Vector3 vecLerpedBone;
					Vector3 vecLerpFromBone;
					Vector3 vecLerpToBone;

					// Each bone is split into a rotation, which is slerped, and a translation,
					// which is lerped, and the two are then recombined; any scale held in the bone
					// matrices is not carried over.
					for (int bone = 0; bone < blendBones.Length; bone++)
					{
						quatLerpFromBone = Quaternion.CreateFromRotationMatrix(
							bonesToLerpFrom[bone]);

						quatLerpToBone = Quaternion.CreateFromRotationMatrix(
							bonesToLerpTo[bone]);

						Quaternion.Slerp(ref quatLerpFromBone, ref quatLerpToBone, blendRateNorm, out quatLerpedBone);

						vecLerpFromBone = bonesToLerpFrom[bone].Translation;
						vecLerpToBone = bonesToLerpTo[bone].Translation;

						Vector3.Lerp(ref vecLerpFromBone, ref vecLerpToBone, blendRateNorm, out vecLerpedBone);

						blendBones[bone] = Matrix.CreateFromQuaternion(quatLerpedBone) * Matrix.CreateTranslation(vecLerpedBone);
					}
				}

				// A looping animation is updated with loopPlay true; a non-looping one stops being
				// updated once its position reaches its length.
				if (avatarAnimation.CurrentPosition < avatarAnimation.Length)
				{
					avatarAnimation.Update(elapsed, loopPlay);
				}
				else
				{
					// No idle animation is chosen while a blend runs or while the current
					// animation loops. The new pick blends in, because immediate is false.
					if (blendAnimation == null && !loopPlay && idleAnimationSet != null)
					{
						TriggerAnimation(idleAnimationSet.GetAnimation(), false);
						// Set after the call, because TriggerAnimation clears the flag.
						animationIsIdle = true;
					}
				}
			}
		}

		public void TriggerAnimation(IAvatarAnimation animation, bool loopPlay)
		{
			TriggerAnimation(animation, loopPlay, false);
		}

		public void TriggerAnimation(IAvatarAnimation animation, bool loopPlay, bool immediate)
		{
			animationIsIdle = false;

			// Triggering the animation already playing leaves it running and does not restart it;
			// once it has finished it starts again.
			if (animation == avatarAnimation && animation.CurrentPosition < animation.Length)
				return;

			// The incoming animation always starts from its beginning, whether it is swapped in or
			// blended in.
			animation.CurrentPosition = TimeSpan.Zero;

			// Without a current animation, when immediate is set, or when it is the current one,
			// it switches straight over instead of blending.
			if (avatarAnimation == null || immediate || animation == avatarAnimation)
			{
				avatarAnimation = animation;
				this.loopPlay = loopPlay;
			}
			else
			{
				blendAnimation = animation;
				blendMSSofar = 0;
				// The new loop flag is held back until the blend ends; until then the current
				// animation keeps its own flag.
				newLoopPlay = loopPlay;
			}
		}

		public void TriggerIdleAnimation(bool immediate)
		{
			if (idleAnimationSet != null)
			{
				TriggerAnimation(idleAnimationSet.GetAnimation(), false, immediate);
				// Set after the call, because TriggerAnimation clears the flag.
				animationIsIdle = true;
			}
		}


		/// <summary>
		/// The world matrix scales the avatar, turns it half a turn about Y, rotates it about Z by
		/// the 2D rotation, and moves it to (X, Y, z); the caller's worldTransform is applied last.
		/// </summary>
		public virtual void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, ref Matrix worldTransform)
		{
			if (avatar != null)
			{
				//Calculate correct world matrix for object
				Matrix worldMatrix =
					Matrix.CreateScale(scale) *
					Matrix.CreateRotationY(MathHelper.ToRadians(180)) *
					Matrix.CreateRotationZ(Rotation) *
					Matrix.CreateTranslation(new Vector3(this.Position.X, this.Position.Y, z)) *
					worldTransform;
				
				// While blending, the mixed pose is drawn, but the face still uses the current
				// animation's expression until the blend ends.
				if (blendAnimation != null)
					avatar.Draw(ref viewMatrix, ref projectionMatrix, ref worldMatrix, blendBones, avatarAnimation.Expression);
				else
					avatar.Draw(ref viewMatrix, ref projectionMatrix, ref worldMatrix, avatarAnimation.BoneTransforms, avatarAnimation.Expression);
			}
		}

		/// <summary>
		/// True only while the current or pending animation was picked from the idle set.
		/// </summary>
		public bool AnimationIsIdle { get { return animationIsIdle; } }

		public AvatarIdleAnimationSet IdleAnimationSet
		{
			get { return idleAnimationSet; }
			set { idleAnimationSet = value; }
		}
	}
}
