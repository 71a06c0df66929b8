/*
 * Wraps an AvatarRenderer together with the AvatarDescription it was built from, and draws that
 * avatar with matrices, bone transforms and an expression supplied by the caller.
 * GenerateNewAvatar builds a fresh renderer from a given or random description. Draw does nothing
 * until the first GenerateNewAvatar call, and IsLoaded stays false until the renderer reports it
 * has finished loading.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace XNAGameEngine
{
    public class Avatar
    {
        private AvatarRenderer avatarRenderer;
    	private AvatarDescription avatarDescription;

        
        public bool IsLoaded
        {
            get { return avatarRenderer != null && avatarRenderer.IsLoaded; }
        }

        public AvatarDescription AvatarDescription
        {
            get { return avatarDescription; }
        }
    	
		public void GenerateNewAvatar()
        {
            GenerateNewAvatar(AvatarDescription.CreateRandom());
        }

        public void GenerateNewAvatar(AvatarDescription avatarDescription)
        {
			this.avatarDescription = avatarDescription;
            // Each call replaces the renderer, so the new avatar loads again before it can be
            // drawn; the old renderer is released first.
            if (avatarRenderer != null)
                avatarRenderer.Dispose();
            avatarRenderer = new AvatarRenderer(avatarDescription);
            // Every renderer created here gets the same light direction, pointing along negative
            // Z.
            avatarRenderer.LightDirection = new Vector3(0.0f, 0.0f, -1.0f);
        }

        public void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, ref Matrix worldMatrix, IList<Matrix> boneTransforms, AvatarExpression expression)
        {
            if (avatarRenderer != null)
            {
                // The three matrices are assigned on every call, so one Avatar can be drawn at
                // several places or from several cameras in the same frame.
                avatarRenderer.World = worldMatrix;
                avatarRenderer.Projection = projectionMatrix;
                avatarRenderer.View = viewMatrix;

                avatarRenderer.Draw(boneTransforms, expression);
            }
        }
    }
}
