/*
 * Holds a square grid of 16-bit heights, 513 by 513 unless Size is changed. It reads and writes
 * the grid as raw unsigned shorts with no header. Because the data carries no dimensions, Size
 * must match it before Load.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;
#endregion

namespace XNAGameEngine
{
    public class HeightMap
    {
        #region data
        ushort[,] data;
        #endregion

        #region size
        int size = 513;
        /// <summary>
        /// Setting Size allocates a new, zeroed array of that size. Load and Save loop over Size.
        /// </summary>
        public int Size { get { return size; } set { size = value; data = new ushort[size, size]; } }
        #endregion

        #region Data
        public ushort[,] Data { get { return data; } }
        #endregion

        #region HeightMap
        public HeightMap()
        {
            data = new ushort[size, size];
        }
        #endregion

        #region Load
        public void Load(string filename)
        {
            FileStream s = new FileStream(filename, FileMode.Open);
            try
            {
                Load(s);
            }
            finally
            {
                s.Close();
            }
        }

        /// <summary>
        /// Reads little-endian UInt16 values with x varying fastest into data[x, y]; a 513 map
        /// takes 526,338 bytes. A shorter stream throws partway, leaving earlier rows already
        /// overwritten. The reader is not disposed, so the stream stays open.
        /// </summary>
        public void Load(Stream stream)
        {
            BinaryReader br = new BinaryReader(stream);
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    data[x, y] = br.ReadUInt16();
                }
            }
        }


        /// <summary>
        /// Writes in the same order and byte format that Load reads, so a saved map reloads
        /// unchanged at the same Size.
        /// </summary>
        public void Save(Stream stream)
        {
            BinaryWriter bw = new BinaryWriter(stream);
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    bw.Write(data[x, y]);
                }
            }
        }
        #endregion
    }
}
