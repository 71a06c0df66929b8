/*
 * Builds small textures in memory. Each method fills a Color array laid out row by row, writes it
 * into the texture with SetData and returns the texture to the caller. SetTexturePixel does the
 * indexing as x + y * width, so (5, 2) in a 24-wide array is element 53.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace XNAGameEngine
{
    public class TextureGen
    {
        public static Texture2D CreateSinglePixelTexture(GraphicsDevice graphicsDevice, Color color)
        {
            // A 1x1 texture with one mip level whose single pixel is the given colour, so it can
            // be stretched over any rectangle as a solid fill.
            Texture2D texture = new Texture2D(graphicsDevice, 1, 1, 1, TextureUsage.AutoGenerateMipMap, SurfaceFormat.Color);
            Color[] pixels = new Color[1];
            

            SetTexturePixel(ref pixels, 1, 0, 0, color);

            texture.SetData<Color>(pixels);

            return texture;
        }


        public static Texture2D CreateRectangleTexture(GraphicsDevice graphicsDevice, int width, int height, Color outlineColor, Color fillColor)
        {
            Texture2D texture = new Texture2D(graphicsDevice, width, height, 1, TextureUsage.None, SurfaceFormat.Color);
            Color[] pixels = new Color[width * height];

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // Pixels on the first or last row or column get the outline colour and the
                    // rest get the fill. A 4x3 texture has 10 outline pixels and 2 fill pixels,
                    // and a texture 2 or fewer pixels wide or high is all outline.
                    if (x == 0 || x == width - 1 || y == 0 || y == height - 1)
                        SetTexturePixel(ref pixels, width, x, y, outlineColor);
                    else
                        SetTexturePixel(ref pixels, width, x, y, fillColor);
                }
            }
            
            texture.SetData<Color>(pixels);

            return texture;
        }

        public static Texture2D CreateGridTexture(GraphicsDevice graphicsDevice, int gridSize, int gridWidth, int gridHeight, Color color1, Color color2)
        {
            int width = gridWidth * gridSize;
            int height = gridHeight * gridSize;

            Texture2D texture = new Texture2D(graphicsDevice, width, height, 1, TextureUsage.None, SurfaceFormat.Color);
            Color[] pixels = new Color[width * height];

            for (int gridX = 0; gridX < gridWidth; gridX++)
            {
                for (int gridY = 0; gridY < gridHeight; gridY++)
                {
                    // Makes a checkerboard of gridSize-pixel squares, where cells whose grid
                    // coordinates sum to an even number, including (0,0), take color1. For
                    // gridSize 8 and a 3x2 grid the texture is 24x16 and cell (1,0) is color2.
                    bool useColor1 = ((gridX + gridY) % 2 == 0);

                    for (int gX = 0; gX < gridSize; gX++)
                    {
                        for (int gY = 0; gY < gridSize; gY++)
                        {
                            if (useColor1)
                                SetTexturePixel(ref pixels, width, (gridX * gridSize) + gX, (gridY * gridSize) + gY, color1);
                            else
                                SetTexturePixel(ref pixels, width, (gridX * gridSize) + gX, (gridY * gridSize) + gY, color2);
                        }
                    }
                }
            }

            texture.SetData<Color>(pixels);

            return texture;
        }


        public static void SetTexturePixel(ref Color[] data, int width, int x, int y, Color color)
        {
            data[x + (y * width)] = color;
        }
    }
}
