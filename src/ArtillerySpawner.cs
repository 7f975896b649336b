using Invector.CharacterController;
using System.Collections;
using UnityEngine;

/// <summary>
/// One gun of a mortar strike: drops shellCount artillery shells around itself, each after a
/// random delay and at a random offset, and credits their kills to damageSource.
/// </summary>
public class ArtillerySpawner : MonoBehaviour
{
    [Tooltip("Shell prefab (BasicArtilleryShell, or an Artillery shell for effect only)")]
    public GameObject artilleryShell;
    [Tooltip("Number of shells this spawner drops")]
    public int shellCount = 3;
    [Tooltip("Largest horizontal offset of a shell from this spawner")]
    public float radius = 15f;
    [Tooltip("Shortest wait before each shell, in seconds")]
    public float minDelay = 0.5f;
    [Tooltip("Longest wait before each shell, in seconds")]
    public float maxDelay = 3f;
    [HideInInspector]
    public vThirdPersonController damageSource;

    void Start()
    {
        // Started in Start, not Awake, so that damageSource, set just after the strike prefab is
        // instantiated, is already there for the first shell.
        StartCoroutine(DropShells());
    }

    IEnumerator DropShells()
    {
        for (int i = 0; i < shellCount; i++)
        {
            yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
            DropShell();
        }
    }

    void DropShell()
    {
        if (artilleryShell == null)
            return;
        Vector3 offset = new Vector3(Random.Range(-radius, radius), 0f, Random.Range(-radius, radius));
        // Nose down: the shell's forward points at the ground. It falls under its own gravity.
        GameObject shell = Instantiate(artilleryShell, transform.position + offset, Quaternion.Euler(90f, 0f, 0f));
        BasicArtilleryShell basicShell = shell.GetComponent<BasicArtilleryShell>();
        if (basicShell != null)
            basicShell.damageSource = damageSource;
    }
}
