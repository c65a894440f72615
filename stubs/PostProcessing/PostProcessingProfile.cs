// Stand-in for Unity's Post-processing Stack (v1): the profile asset with its dithering, vignette and bloom
// settings, and GraphicsUtils.Destroy.
namespace UnityEngine.PostProcessing
{
    [System.Serializable]
    public class PostProcessingModel
    {
        public bool enabled;
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public PostProcessingModel dithering = new PostProcessingModel();
        public PostProcessingModel vignette = new PostProcessingModel();
        public PostProcessingModel bloom = new PostProcessingModel();

        public override string ToString() => $"{name} dithering={dithering.enabled} vignette={vignette.enabled} bloom={bloom.enabled}";
    }

    public static class GraphicsUtils
    {
        public static void Destroy(Object obj) => Object.DestroyImmediate(obj);
    }
}
