/// <summary>
/// The pooled particle effects that BasicProjectileImpact hands out: one pool per value, picked by
/// the surface a bullet hits, by blood on soldiers, or by the effect an explosive names.
/// </summary>
public enum EffectType
{
    DIRT,
    STONE,
    METAL,
    WATER_HIT,
    BLOOD,
    AT_RIFLE_METAL_HIT,
    WOOD_DEBRIS
}
