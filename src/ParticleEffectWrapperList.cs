/*
 * Holds an Inspector-editable list of ParticleEffectWrapper settings and has no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleEffectWrapperList : MonoBehaviour
{
    public List<ParticleEffectWrapper> particleEffectWrapperList = new List<ParticleEffectWrapper>();
}
