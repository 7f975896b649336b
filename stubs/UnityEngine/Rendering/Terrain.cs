// Stand-in for Unity's Terrain: it keeps its detail settings; nothing is drawn.
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public float detailObjectDistance { get; set; } = 80f;
        public float detailObjectDensity { get; set; } = 1f;
    }
}
