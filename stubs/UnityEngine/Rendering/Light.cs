// Stand-in for Unity's Light: a behaviour that can be switched on and off; nothing is lit.
namespace UnityEngine
{
    public class Light : Behaviour
    {
    }
}
