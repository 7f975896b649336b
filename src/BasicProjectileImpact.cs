/*
 * Keeps a fixed ring of pre-made particle effects for each EffectType and plays the next one on
 * request. Start reads the saved impact setting, creates a container at the world origin and
 * builds the pools from the wrapper list. GetBulletImpactEffect picks a pool from a surface tag,
 * GetEffect from an explicit type, and both move, activate and play the next instance. Instances
 * are never destroyed; the oldest is reused, so a burst longer than the pool restarts an effect
 * that may still be playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasicProjectileImpact : MonoBehaviour
{
    /// <summary>
    /// Pool state for one type: currentInstance is the index handed out next, wrapping at
    /// instanceCount; originalScale is the child system's scale from before the wrapper's scale was
    /// applied.
    /// </summary>
    private class EffectKey
    {
        public int currentInstance;
        public int instanceCount;
        public Vector3 originalScale;

        public List<GameObject> effects = new List<GameObject>();
    }

    public ParticleEffectWrapperList particleEffectWrappers;

    private GameObject effectsContainer;

    private bool useBulletImpacts = true;

    private Dictionary<EffectType, EffectKey> effectDictionary = new Dictionary<EffectType, EffectKey>();

    private void LoadAllSettings()
    {
        // A missing key reads as 1, so impacts are on by default; any stored value other than 1
        // turns them off.
        useBulletImpacts = PlayerPrefs.GetInt("useBulletImpacts", 1) == 1 ? true : false;
    }

    private void GenerateEffectDictionary()
    {
        foreach (ParticleEffectWrapper wrapper in this.particleEffectWrappers.particleEffectWrapperList)
        {
            EffectKey effectKey = new EffectKey();
            effectKey.instanceCount = wrapper.instanceCount;

            for (int count = 0; count < effectKey.instanceCount; count++)
            {
                GameObject effectInstance;
                // With the helper attached, an instance deactivates itself when its longest
                // particle system stops.
                if (wrapper.particleHelper)
                {
                    effectInstance = Instantiate(wrapper.effect, Vector3.zero, Quaternion.Euler(Vector3.zero), effectsContainer.transform).AddComponent<BasicProjectileImapctPoolerHelper>().gameObject;
                }
                else
                {
                    effectInstance = Instantiate(wrapper.effect, Vector3.zero, Quaternion.Euler(Vector3.zero), effectsContainer.transform);
                }

                effectKey.effects.Add(effectInstance);
                var main = effectInstance.GetComponentInChildren<ParticleSystem>().main;
                // Without this the first system found would fire as soon as SetActive(true) is
                // called; playback is started explicitly instead.
                main.playOnAwake = false;
                // The wrapper's scale is applied once, at build time. GetEffect first restores the
                // scale from before it, as the helper keeps it, then applies its own.
                effectKey.originalScale = effectInstance.GetComponentInChildren<ParticleSystem>().transform.localScale;
                ScaleProjectileEffects(effectInstance, wrapper.scale);
                effectInstance.SetActive(false);
            }
            // Dictionary.Add throws if two wrappers share the same effectType.
            effectDictionary.Add(wrapper.effectType, effectKey);
        }
    }

    public void Start()
    {
        LoadAllSettings();
        effectsContainer = new GameObject("EffectsContainer");
        effectsContainer.transform.SetPositionAndRotation(Vector3.zero, Quaternion.Euler(Vector3.zero));
        // Must come after the container is created, since every instance is parented to it.
        GenerateEffectDictionary();
    }

    public void GetBulletImpactEffect(string tag, Vector3 position, Quaternion rotation)
    {
        if (!useBulletImpacts)
        {
            return;
        }

        GameObject particleEffect;
        EffectKey effectKey = null;
        // Tags other than Stone, Metal and Water fall back to the dirt pool; each type looked up
        // needs a wrapper, or the indexer throws KeyNotFoundException.
        if (tag.Equals("Stone"))
        {
            effectKey = effectDictionary[EffectType.STONE];
        }
        else if (tag.Equals("Metal"))
        {
            effectKey = effectDictionary[EffectType.METAL];
        }
        else if (tag.Equals("Water"))
        {
            effectKey = effectDictionary[EffectType.WATER_HIT];
        }
        else
        {
            effectKey = effectDictionary[EffectType.DIRT];
        }
        particleEffect = effectKey.effects[effectKey.currentInstance];
        // Round robin: with instanceCount 3 the indexes handed out go 0, 1, 2, 0, 1 and so on.
        effectKey.currentInstance = effectKey.currentInstance >= (effectKey.instanceCount - 1) ? 0 : effectKey.currentInstance + 1;
        particleEffect.transform.SetPositionAndRotation(position, rotation);
        particleEffect.SetActive(true);
        // Here the ParticleSystem on the instance root is played, while GetEffect plays the first
        // one found among the children.
        particleEffect.GetComponent<ParticleSystem>().Play();

        BulletImpactRicochet soundHandler = particleEffect.GetComponentInChildren<BulletImpactRicochet>();

        if (soundHandler != null)
        {
            soundHandler.PlayImpactSound();
        }
    }

    public GameObject GetEffect(EffectType typeOfExplosion, Vector3 position, Quaternion rotation, float scale = 1f)
    {
        GameObject particleEffect = null;
        EffectKey effectKey = null;
        effectKey = effectDictionary[typeOfExplosion];

        particleEffect = effectKey.effects[effectKey.currentInstance];
        effectKey.currentInstance = effectKey.currentInstance >= (effectKey.instanceCount - 1) ? 0 : effectKey.currentInstance + 1;

        var projectilePoolerHelper = particleEffect.GetComponent<BasicProjectileImapctPoolerHelper>();

        // Scale multiplies onto the current scale, so the helper, or the scale kept at build
        // time, first restores the original scale.
        if (projectilePoolerHelper != null)
        {
            projectilePoolerHelper.resetScale();
        }
        else
        {
            particleEffect.GetComponentInChildren<ParticleSystem>(true).transform.localScale = effectKey.originalScale;
        }

        particleEffect.transform.SetPositionAndRotation(position, rotation);
        particleEffect.SetActive(true);
        // Scaling runs after the reset, so repeated calls do not compound: a base scale of 1 asked
        // for scale 2 gives 2 every time, not 2, 4, 8.
        ScaleProjectileEffects(particleEffect, scale);
        particleEffect.GetComponentInChildren<ParticleSystem>().Play();

        BulletImpactRicochet soundHandler = particleEffect.GetComponent<BulletImpactRicochet>();

        if (soundHandler != null)
        {
            soundHandler.PlayImpactSound();
        }

        return particleEffect;
    }

    private void ScaleProjectileEffects(GameObject effect, float scaleAmount)
    {
        ParticleSystem ps = effect.GetComponentInChildren<ParticleSystem>();

        var main = ps.main;

        main.scalingMode = ParticleSystemScalingMode.Hierarchy;

        // Hierarchy mode makes the particles follow their transform's scale, so multiplying
        // localScale resizes the whole effect; (1,1,1) × 2.5 gives (2.5,2.5,2.5).
        ps.transform.localScale = new Vector3(ps.transform.localScale.x, ps.transform.localScale.y, ps.transform.localScale.z) * scaleAmount;
    }
}
