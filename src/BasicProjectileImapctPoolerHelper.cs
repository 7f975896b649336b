/*
 * Turns off a pooled effect once its longest-running particle system stops, and can restore the
 * scale of the first system found. Awake gathers the systems, picks the one with the greatest main
 * duration to watch and saves the starting scale. Update deactivates the object as soon as that
 * system is no longer playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasicProjectileImapctPoolerHelper : MonoBehaviour
{
    ParticleSystem ps;

    private float xScale, yScale, zScale;

    public void resetScale()
    {
        ps.scalingMode = ParticleSystemScalingMode.Hierarchy;
        psAll[0].transform.localScale = new Vector3(xScale, yScale, zScale);
    }

    List<ParticleSystem> psAll = new List<ParticleSystem>();
    private void Awake()
    {
        psAll.AddRange(gameObject.GetComponentsInChildren<ParticleSystem>());

        ParticleSystem psParent = gameObject.GetComponent<ParticleSystem>();
        if (psParent != null)
        {
            psAll.Add(psParent);
        }

        // psAll must hold at least one system, or the index here throws; the search below starts
        // from this one and keeps the longest duration seen.
        ps = psAll[0];
        float longestDuration = ps.main.duration;

        for (int i=0; i < psAll.Count; i++)
        {
            if (psAll[i].main.duration > longestDuration)
            {
                ps = psAll[i];
                longestDuration = ps.main.duration;
            }
        }

        // The starting scale of the first system found, the one BasicProjectileImpact scales, is
        // kept so resetScale can restore it before a new scale is multiplied on.
        xScale = psAll[0].transform.localScale.x;
        yScale = psAll[0].transform.localScale.y;
        zScale = psAll[0].transform.localScale.z;
    }

    void Update()
    {
        // Deactivating returns the object to the pool: BasicProjectileImpact reuses instances by
        // index and reactivates them with SetActive(true).
        if (!ps.isPlaying)
        {
            gameObject.SetActive(false);
        }
    }
}
