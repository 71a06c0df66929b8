/*
 * Places the backdrop around the table: a sky wall, sand ovals, an island with two palm trees and
 * a boat, plus a separate set of underwater shapes. CreateScenery and CreateUnderwaterScenery fill
 * the fields that the matching AddDrawablesToScene methods read, so each must run first. Every
 * piece ends its world matrix with the shared WorldTransform, so that one matrix tilts and places
 * all the scenery together.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XNAGameEngine;
using Box2D.XNA;

namespace Pinball
{
    #region Scenery Class

    /// <summary>
    /// Holds all the models that represent the environment of the game other than the table itself
    /// </summary>
    public class Scenery
    {
        /// <summary>
        /// Tilts by -TableXRotation degrees about X, then shifts by GroundOffset in Z; in XNA's
        /// row-vector order the rotation is applied first.
        /// </summary>
        public static readonly Matrix WorldTransform = Matrix.CreateRotationX(MathHelper.ToRadians(-PinballGame.TableXRotation)) *
                Matrix.CreateTranslation(new Vector3(0, 0, PinballGame.GroundOffset));

        private SkyBackdrop skyBackdrop;
        private SceneryBackdrop sandBackdrop;
        private SceneryBackdrop underwaterSand;
        private SceneryBackdrop islandSand;
        private SceneryBackdrop underwaterIsland;
        private Boat boat; // yarr!

        private List<PalmTree> palmTrees = new List<PalmTree>();

        private Vector2 islandPosition = new Vector2(-900, 1600);

        public Scenery()
        {
            if (PinballGame.CoverArtMode)
            {
                // Cover art mode moves the island from X -900 to X 650, before CreateScenery reads
                // islandPosition.
                islandPosition = new Vector2(650, 1600);
            }
        }

        public void CreateScenery()
        {
            skyBackdrop = new SkyBackdrop();
            sandBackdrop = new SceneryBackdrop(Util.GenerateOvalVertices(400, 200, 100), 1, Util.GetScaledColor(Color.White, .8f), "Sand", .03f);

            // island
            islandSand = new SceneryBackdrop(Util.GenerateOvalVertices(100, 300, 100), 1, Util.GetScaledColor(Color.White, .8f), "Sand", .03f);
            islandSand.Position = islandPosition;
            // Two palm trees stand 20 units left and right of the island centre.
            palmTrees.Add(new PalmTree(new Vector2(islandPosition.X + 20, islandPosition.Y), -90, 6, WorldTransform));
            palmTrees.Add(new PalmTree(new Vector2(islandPosition.X - 20, islandPosition.Y), 90, 6, WorldTransform));

            // yarr!
            if (!PinballGame.SockPuppetMode)
            {
                boat = new Boat(WorldTransform);
            }
        }

        public void CreateUnderwaterScenery()
        {
            Color underwaterColor = Color.LightSeaGreen;

            // Underwater shapes use zOffset -1 where the surface ones use 1 and pass no texture
            // name; this sand oval is 1800 wide against 400 for the surface one.
            underwaterSand = new SceneryBackdrop(Util.GenerateOvalVertices(1800, 900, 100), -1, underwaterColor, null, .03f);
            underwaterIsland = new SceneryBackdrop(Util.GenerateOvalVertices(200, 600, 100), -1, underwaterColor, null, .03f);
            underwaterIsland.Position = islandPosition;
        }

        public void Update(float msElapsed)
        {
            // In sock puppet mode boat stays null, so Update and AddDrawablesToScene must both
            // check the mode before touching it.
            if (PinballGame.SockPuppetMode) return;
            boat.Update(msElapsed);
        }

        public void AddDrawablesToScene(Scene scene)
        {
            skyBackdrop.AddDrawablesToScene(scene);
            sandBackdrop.AddDrawablesToScene(scene);
            islandSand.AddDrawablesToScene(scene);
            
            foreach (PalmTree palmTree in palmTrees)
            {
                scene.AddModel(palmTree);
            }

            if (!PinballGame.SockPuppetMode)
            {
                scene.AddModel(boat);
            }
        }

        public void AddUnderwaterDrawablesToScene(Scene scene)
        {
            underwaterSand.AddDrawablesToScene(scene);
            underwaterIsland.AddDrawablesToScene(scene);
        }
    }

    #endregion

    #region SceneryBackdrop Class

    /// <summary>
    /// A flat textured polygon placed in the world space of the scenery
    /// </summary>
    public class SceneryBackdrop : TexturedPolygon
    {
        public SceneryBackdrop(Vector2[] srcVertices, float zOffset, Color color, string textureName, float textureScaleFactor)
        {
            this.srcVertices = srcVertices;
            this.color = color;
            height = zOffset;
            this.textureName = textureName;
            this.textureScaleFactor = textureScaleFactor;
            Init();
        }

        public override Matrix GetWorldMatrix()
        {
            // The polygon's own placement is applied first and the shared tilt second, so Position
            // is measured in the flat scenery plane.
            return base.GetWorldMatrix() * Scenery.WorldTransform;
        }
    }

    #endregion

    #region SkyBackdrop Class

    /// <summary>
    /// A large upright textured wall showing the sky behind the table
    /// </summary>
    public class SkyBackdrop : TexturedPolygon
    {
        public SkyBackdrop()
        {
            float skyWidth = 10000;
            float skyHeight = 4000;

            // A 10000 by 1 footprint extruded 4000 high makes a thin upright wall rather than a
            // flat sheet.
            srcVertices = Util.GenerateRectangleVertices(skyWidth, 1);
            color = Color.White;
            height = 0;
            Extrusion = skyHeight;
            textureName = "SkyBackground";
            textureScaleFactor = -1;
            Init();
            Position = new Vector2(0, 5000);
        }

        public override Matrix GetWorldMatrix()
        {
            // Only Position is used, not any rotation, before the scenery tilt; the wall stands
            // 5000 units along Y.
            return Matrix.CreateTranslation(new Vector3(Position.X, Position.Y, 0)) * Scenery.WorldTransform;
        }
    }

    #endregion
}
