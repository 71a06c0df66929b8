/*
 * Content reader that loads a HeightMap straight from the asset's underlying stream, reusing an
 * existing instance or making a default-size one.
 */
#region Using Statements
using Microsoft.Xna.Framework.Content;
#endregion

namespace XNAGameEngine
{
    public class HeightMapReader : ContentTypeReader<HeightMap>
    {
        #region Read
        protected override HeightMap Read(ContentReader input, HeightMap existingInstance)
        {
            HeightMap map = existingInstance;
            if (map == null)
                map = new HeightMap();
            map.Load(input.BaseStream);
            return map;
        }
        #endregion
    }
}
