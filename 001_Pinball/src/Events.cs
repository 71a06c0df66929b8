/*
 * Declares delegates for render passes and for trigger callbacks that receive the ball's body,
 * plus small interfaces for triggerable objects, triggers and ragdoll parts.
 */
using Microsoft.Xna.Framework;

namespace Pinball
{
    public delegate void RenderObjects(Matrix reflectionMatrix);

    //Non-physics interactions with balls that allow for unrestricted actions
    public delegate void TriggerAction(XNAGameEngine.PolygonBody triggerBody);

    public interface ITriggerable
    {
        bool Trigger();
        bool DeTrigger();
    }

    public interface ITrigger
    {
        ITriggerable Target { get; set; }
    }

    public interface IRagdollBody
    {
        Ragdoll Ragdoll { get; }
        bool IsBody { get; }
        Box2D.XNA.Body PhysicsBody { get; }
    }
}
