// Stand-in for Unity's Post Processing Stack (v1): the behaviour on a camera holds its profile, and
// a profile keeps whether each effect that the game switches is enabled. No effects are rendered.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : Object
    {
        public PostProcessingModel motionBlur = new PostProcessingModel();
        public PostProcessingModel depthOfField = new PostProcessingModel();
        public PostProcessingModel ambientOcclusion = new PostProcessingModel();
        public PostProcessingModel antialiasing = new PostProcessingModel();
    }

    /// <summary>One effect's settings in a profile.</summary>
    public class PostProcessingModel
    {
        public bool enabled;
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
