/*
 * Reads terrain detail distance and density from PlayerPrefs, with defaults 150 and 0.5, and
 * applies both to every active Terrain found in the scene.
 */
using UnityEngine;

/// <summary>
/// Modifies terrain detail distance and density to match specified options.
/// </summary>
public class DetailDistanceIncrease : MonoBehaviour
{
    private Terrain[] terrains;

    public float detailDistance = 150;

    public float detailDensity = 0.5f;

    public void Awake()
    {
        LoadAllSettings();
    }

    /// <summary>
    /// Overwrites the Inspector values and finds the terrains again on every call, so it also
    /// covers terrains added after Awake.
    /// </summary>
    public void LoadAllSettings()
    {
        detailDistance = PlayerPrefs.GetFloat("detailDistance", 150);
        detailDensity = PlayerPrefs.GetFloat("detailDensity", .5f);

        terrains = FindObjectsOfType<Terrain>();
        UpdateTerrainDetails();
    }

    private void UpdateTerrainDetails()
    {
        foreach (var terrain in terrains)
        {
            terrain.detailObjectDistance = detailDistance;
            terrain.detailObjectDensity = detailDensity;
        }
    }
}
