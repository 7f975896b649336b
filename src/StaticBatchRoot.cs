using UnityEngine;

/// <summary>
/// Statitcally batches the attached gameobject, lumping all its children together.
/// </summary>
/// Used for vegetation that won't ever be interacted with.
public class StaticBatchRoot : MonoBehaviour
{
    void Start()
    {
        // After combining, the children's meshes can no longer be moved one by one.
        StaticBatchingUtility.Combine(gameObject);
    }
}
