using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
    /// <summary>
    /// An object which provides initialization functionality and methods to add itself
    /// to a scene as 2D and 3D objects.
    /// </summary>
    public interface ISceneObject : I2DPositionable
    {
        /// <summary>
        /// Will be called after the object has been initialized.
        /// This double-phase initialization ensures that objects created
        /// in the open world have already been loaded when Init is called,
        /// and any resources which must only be loaded once can be created here.
        /// </summary>
        void Init();
        
        /// <summary>
        /// Called when the object is expected to become active i.e. be available to
        /// be turned physically visible. Call this only if you call Init().
        /// </summary>
        void Activate();
        /// <summary>
        /// Counterpart to Activate; afterwards IsActive is expected to report false.
        /// </summary>
        void Deactivate();
        /// <summary>
        /// Must correlate to whether the object is currently considered active i.e. its 3D
        /// model added to a scene, etc.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Called when the object is to be added to a scene.
        /// </summary>
        void AddDrawablesToScene( Scene scene );
        
        /// <summary>
        /// Should update the object.
        /// </summary>
        void Update( float msElapsed );
    }
}
