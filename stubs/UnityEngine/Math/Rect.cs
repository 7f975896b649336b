// Stand-in for Unity's Rect (engine maths, written for this build; Unity itself is not available here).
namespace UnityEngine
{
    // Only named by the editor-only property drawer in SceneType.cs; kept to position and size.
    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
    }
}
