/*
 * Four horizontal alignment values, numbered 0 to 3 in declaration order.
 */
namespace XNAGameEngine
{
    public enum EHorizontalAlignment
    {
        Left,
        Right,
        Center,
        Stretch
    }
}
