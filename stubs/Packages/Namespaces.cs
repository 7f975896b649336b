// Namespaces that src imports but does not use (Photon PUN, Invector's utilities, Standard Assets'
// image effects, Unity's serialization helpers): each holds one internal marker so that it exists.
namespace Photon.Pun
{
    internal static class NamespaceMarker
    {
    }
}

namespace Invector.Utils
{
    internal static class NamespaceMarker
    {
    }
}

namespace Invector.vCharacterController
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityStandardAssets.ImageEffects
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Serialization
{
    internal static class NamespaceMarker
    {
    }
}
