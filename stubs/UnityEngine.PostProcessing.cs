// Stand-in for the post-processing renderer (a plain stand-in): a profile's bloom model, holding
// values only. Nothing is rendered.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
        public BloomModel bloom = new BloomModel();
    }

    public class BloomModel
    {
        public struct BloomSettings
        {
            public float intensity;

            public static BloomSettings defaultSettings => new BloomSettings { intensity = 0.5f };
        }

        public struct Settings
        {
            public BloomSettings bloom;

            public static Settings defaultSettings => new Settings { bloom = BloomSettings.defaultSettings };
        }

        public Settings settings { get; set; } = Settings.defaultSettings;
    }
}
