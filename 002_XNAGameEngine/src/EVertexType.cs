/*
 * Names the vertex formats, from position-and-color up to textured vertices with normals and
 * alpha.
 */
namespace XNAGameEngine
{
    public enum EVertexType
    {
        VertexPositionColor,
        VertexPositionNormalColoredTexture,
        VertexPositionNormalColoredTextureAlpha,
    }
}
