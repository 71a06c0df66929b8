namespace Pinball
{
    /// <summary>
    /// Parameters for BloomComponent. The presets run from a plain glow to strong, blurry ones;
    /// the game starts from one of them and overrides some values.
    /// </summary>
    public class BloomSettings
    {
        public float BloomThreshold;
        public float BlurAmount;
        public float BloomIntensity;
        public float BaseIntensity;
        public float BloomSaturation;
        public float BaseSaturation;

        public BloomSettings(float bloomThreshold, float blurAmount, float bloomIntensity, float baseIntensity,
                             float bloomSaturation, float baseSaturation)
        {
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }

        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings(0.3f, 4, 1.2f, 1, 1, 1),
            new BloomSettings(0, 3, 1, 1, 1, 1),
            new BloomSettings(0.5f, 8, 2, 1, 0, 1),
            new BloomSettings(0.3f, 4, 2, 1, 2, 0),
            new BloomSettings(0, 2, 1, 0.1f, 1, 1),
            new BloomSettings(0.5f, 2, 1, 1, 1, 1),
        };
    }
}
