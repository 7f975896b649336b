/*
 * Holds Inspector settings for one particle effect: its prefab, EffectType, instance count, scale
 * and a helper flag. It has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ParticleEffectWrapper : MonoBehaviour
{
    [Tooltip("Particle effect prefab")]
    public GameObject effect;
    [Tooltip("Particle effect enum")]
    public EffectType effectType;
    [Tooltip("Number of instances")]
    public int instanceCount = 256;
    [Tooltip("Scale")]
    public float scale = 1.0f;
    [Tooltip("Should have the particle helper generated")]
    public bool particleHelper = true;
}
