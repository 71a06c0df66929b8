/*
 * Makes rows of drop targets that sink into the table when struck, rise again on reset, and are
 * scored as a group. DropTargetSet creates each DropTarget, keeps the list and counts drops. A
 * target reports its first hit to the set through TargetDropped, and the set gives the full-row
 * reward when its count reaches the list size. Each frame the set's UpdatePhysics steps every
 * target's sink or rise timer, and GetWorldMatrix turns that timer into a drawing depth.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAGameEngine;
using Box2D.XNA;

namespace Pinball
{
    #region DropTarget Class

    /// <summary>
    /// A oval polygon that animates downwards when hit
    /// </summary>
    public class DropTarget : DrawablePolygonBody
    {
        /// <summary>
        /// Time in seconds for both the sink and the rise, and the full-height value of
        /// dropSeconds.
        /// </summary>
        private const float dropTime = .1f;

        public const float Width = 4f;

        private DropTargetSet targetSet;
        private bool dropping;
        private bool raising;

        /// <summary>
        /// Runs from dropTime (fully up, drawn at z 0) down to 0 (fully down, drawn at z -5), so
        /// starting at dropTime means a new target begins raised.
        /// </summary>
        private float dropSeconds = dropTime;

        /// <summary>
        /// Don't call this on its own, only through <see cref="DropTargetSet.AddTargets"/>
        /// </summary>
        public DropTarget(Vector2 position, float rotation, Color color, Texture2D texture, DropTargetSet targetSet)
        {
            CompositeModel compositeModel = new CompositeModel();

            compositeModel.Components.Add(new PolygonVectorModel(Util.GenerateOvalVertices(.5f, 2f, 20), new SceneModelParameters()
            {
                Color = color,
                Texture = texture,
                Extrusion = 5f,
                TextureScaleFactor = -1,
                IsCollisionEnabled = false
            }));

            // Hidden rectangle Width long; unlike the visible oval it does not set
            // IsCollisionEnabled to false.
            compositeModel.Components.Add(new PolygonVectorModel(Util.GenerateRectangleVertices(.5f, Width), new SceneModelParameters()
            {
                IsVisible = false
            }));

            Init(compositeModel, dropTime, true);
            Position = position;
            Rotation = rotation;
            this.targetSet = targetSet;
        }

        public override void HandleCollision(Box2D.XNA.Contact contact, PolygonBody otherBody, ref Box2D.XNA.ContactImpulse impulse)
        {
 	        base.HandleCollision(contact, otherBody, ref impulse);
            
            // A hit counts only while the body is active and no sink is under way, so the several
            // contacts of one strike report the drop to the set once.
            if (physicsBody.IsActive() && !dropping)
            {
                GameEngine.Engine.SoundManager.PlaySound("Clave2", Position);
                targetSet.TargetDropped(this);
                dropping = true;
            }
        }

        /// <summary>
        /// Make this target catchable again
        /// </summary>
        public void Reset()
        {
            // Group 1000 is restored and dropSeconds set to 0, so the target rises from the bottom
            // even if it was reset while still sinking.
            SetCollisionGroup(1000);
            dropSeconds = 0f;
            dropping = false;
            raising = true;
        }

        public void UpdatePhysics(float secondsElapsed)
        {
            if (dropping)
            {
                dropSeconds -= secondsElapsed;

                // The timer is clamped to 0 so the depth never goes below -5, and the collision
                // group switches to 1001 only once the target is fully down.
                if (dropSeconds < 0)
                {
                    dropSeconds = 0;
                    SetCollisionGroup(1001);
                    dropping = false;
                }
            }
            else if (raising)
            {
                dropSeconds += secondsElapsed;

                // Clamped at dropTime so the drawn depth never rises above 0; at 60 updates a
                // second the climb takes about six updates.
                if (dropSeconds > dropTime)
                {
                    dropSeconds = dropTime;
                    raising = false;
                }
            }
        }

        public override Matrix GetWorldMatrix()
        {
            // Rotates about Z by the body angle, then lowers by the timer: with dropSeconds .05
            // the z is -5 + .5 * 5 = -2.5, halfway down.
            return Matrix.CreateFromYawPitchRoll(0, 0, physicsBody.Rotation) *
                Matrix.CreateTranslation(new Vector3(physicsBody.Position, -5f + (dropSeconds / dropTime * 5f)));
        }
    }

    #endregion

    #region DropTargetSet Class

    /// <summary>
    /// A group of <see cref="DropTarget"/>'s that light multi-ball and the kick back when all are dropped
    /// </summary>
    public class DropTargetSet
    {
        private int numDropped;

        private List<DropTarget> targets = new List<DropTarget>();

        public void AddTargets(Vector2 startPosition, float rotation, int numTargets, Color color, Texture2D texture)
        {
            Vector2 position = startPosition;
            // Step between targets is the unit vector for the negated rotation times Width * 1.25,
            // so with Width 4 neighbouring targets sit 5 units apart.
            Vector2 addVector = Util.GetAngleUnitVector(-rotation) * DropTarget.Width * 1.25f;
            for (int i = 0; i < numTargets; i++)
            {
                DropTarget newTarget = new DropTarget(position, rotation, Util.GetScaledColor(Color.White, 1), texture, this);
                newTarget.Activate();
                targets.Add(newTarget);
                position += addVector;
            }
        }

        public void TargetDropped(DropTarget target)
        {
            numDropped++;
            PinballGame.Instance.AddScore(PinballScore.DropTargetDropped);
            PinballGame.Instance.AddBonus(10);
            // Equality makes the row reward fire on the drop that completes the row, for example
            // the third TargetDropped call for three targets.
            if (numDropped == targets.Count)
            {
                GameEngine.Engine.SoundManager.PlaySound("Cymbal");
                PinballGame.Instance.LightLeftCapture();
                if (PinballGame.Instance.GameType != EGameType.MultiBallMania)
                {
                    PinballGame.Instance.Jumbotron.ExplodeText("Multi-Ball Is Lit!", .5f);
                }
                PinballGame.Instance.EnableKickBack();
            }
        }

        /// <summary>
        /// Make all the <see cref="DropTarget"/>'s in this set catchable
        /// </summary>
        public void Reset()
        {
            // The count must be cleared with the targets, or it would stay past targets.Count and
            // the next full row would never match.
            numDropped = 0;

            foreach (DropTarget target in targets)
            {
                target.Reset();
            }
        }

        public void AddDrawablesToScene(Scene scene)
        {
            foreach (DropTarget target in targets)
            {
                target.AddDrawablesToScene(scene);
            }
        }

        public void UpdatePhysics(float secondsElapsed)
        {
            foreach (DropTarget target in targets)
            {
                target.UpdatePhysics(secondsElapsed);
            }
        }
    }

    #endregion
}
