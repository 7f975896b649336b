// Stand-in for Unity's NavMeshObstacle: it keeps its settings only. Carving is not modelled, so an
// obstacle never changes the walkable area and agents do not steer around it.
namespace UnityEngine.AI
{
    public sealed class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
        public bool carveOnlyStationary { get; set; } = true;
        public float carvingTimeToStationary { get; set; } = 0.5f;
    }
}
