namespace Pinball
{
    /// <summary>
    /// Menu layout sizes are given in screen units and divided by this to get table units.
    /// </summary>
    public static class TextureDefn
    {
        public const float ScreenUnitsPerTiles = 7;
    }
}
