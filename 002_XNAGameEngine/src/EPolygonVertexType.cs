/*
 * Defines three kinds of polygon vertex: concave, convex and ear.
 */
using Microsoft.Xna.Framework;

namespace XNAGameEngine
{
    public enum EPolygonVertexType
    {
        Concave,
        Convex,
        Ear,
    }
}
