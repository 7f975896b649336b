// Stand-in for Photon PUN's float comparison extension. It is in the global namespace because src
// calls it on a float from files that import no Photon namespace.
using UnityEngine;

public static class PhotonFloatExtensions
{
    /// <summary>True when the two values differ by less than floatDiff.</summary>
    public static bool AlmostEquals(this float target, float second, float floatDiff)
    {
        return Mathf.Abs(target - second) < floatDiff;
    }
}
