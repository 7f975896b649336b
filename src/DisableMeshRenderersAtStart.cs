/*
 * Hides the listed objects' meshes on the first frame by disabling each MeshRenderer; objects
 * without one are skipped, and their other components stay active.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableMeshRenderersAtStart : MonoBehaviour
{
    public List<GameObject> objects = new List<GameObject>();

    void Start()
    {
        foreach (GameObject obj in objects)
        {
            MeshRenderer meshRenderer = obj.GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                meshRenderer.enabled = false;
            }
        }
    }
}
