// Stand-in for Unity's Post Processing Stack (v1): the behaviour on a camera holds its profile, and
// a profile is an asset whose settings src never reads. No effects are rendered.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : Object
    {
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
