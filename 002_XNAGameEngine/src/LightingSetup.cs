/*
 * Holds a material color set, ambient light and three directional lights as plain public fields,
 * matching the lighting parameters exposed by BasicEffect, so one lighting arrangement can be kept
 * and passed around as a unit.
 */
namespace XNAGameEngine
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.Storage;

    public class LightingSetup
    {
        public Vector3 DiffuseColor;
        public Vector3 SpecularColor;
        public float SpecularPower;
        public Vector3 AmbientLightColor;

        public BasicDirectionalLight DirectionalLight0;
        public BasicDirectionalLight DirectionalLight1;
        public BasicDirectionalLight DirectionalLight2;
    }
}
