using UnityEngine;
 
/// <summary>
/// One ability slot: its type, the prefab to spawn, its icon, and the indicator projected at the
/// target position with its delay.
/// </summary>
public class SpecialAbilityHolder : MonoBehaviour
{
    [Header("Type and Object")]
    public SpecialAbilityEnum.SpecialAbility specialAbilityType;
    public GameObject specialAbilityPrefab;
 
    [Header("Icon")]
    public Sprite specialAbilitySprite;
 
    [Header("Indicator Projection")]
    public GameObject abilityPositionIndicator;
    public float indicatorDelay = 10;
 
    /// <summary>
    /// Gets the type of the special ability.
    /// </summary>
    /// <returns>The type.</returns>
    public SpecialAbilityEnum.SpecialAbility getType()
    {
        return specialAbilityType;
    }
 
    /// <summary>
    /// Gets the special ability prefab.
    /// </summary>
    /// <returns>The prefab.</returns>
    public GameObject getPrefab()
    {
        return specialAbilityPrefab;
    }
 
    /// <summary>
    /// Gets the special ability sprite.
    /// </summary>
    /// <returns>The sprite.</returns>
    public Sprite getSprite()
    {
        return specialAbilitySprite;
    }
 
    /// <summary>
    /// Gets the ground position projection.
    /// </summary>
    /// <returns>The ground position projection.</returns>
    public GameObject getAbilityPositionIndicator()
    {
        return abilityPositionIndicator;
    }
 
    /// <summary>
    /// Gets the indicator delay.
    /// </summary>
    /// <returns>The indicator delay.</returns>
    public float getIndicatorDelay()
    {
        return indicatorDelay;
    }
 
    /// <summary>
    /// Sets the type.
    /// </summary>
    /// <returns>The type.</returns>
    /// <param name="type">Type.</param>
    public SpecialAbilityHolder setType(SpecialAbilityEnum.SpecialAbility type)
    {
        specialAbilityType = type;
        return this;
    }
 
    /// <summary>
    /// Sets the special ability prefab.
    /// </summary>
    /// <returns>The prefab.</returns>
    /// <param name="prefab">Special ability prefab.</param>
    public SpecialAbilityHolder setPrefab(GameObject prefab)
    {
        specialAbilityPrefab = prefab;
        return this;
    }
 
    /// <summary>
    /// Sets the special ability sprite.
    /// </summary>
    /// <returns>The sprite.</returns>
    /// <param name="sprite">Sprite.</param>
    public SpecialAbilityHolder setSprite(Sprite sprite)
    {
        specialAbilitySprite = sprite;
        return this;
    }
 
    /// <summary>
    /// Sets the special ability's ground position projection.
    /// </summary>
    /// <returns>The ground position projection.</returns>
    /// <param name="indicator">Indicator.</param>
    public SpecialAbilityHolder setAbilityPositionIndicator(GameObject indicator)
    {
        abilityPositionIndicator = indicator;
        return this;
    }
 
    /// <summary>
    /// Sets the indicator delay.
    /// </summary>
    /// <returns>The indicator delay.</returns>
    /// <param name="delay">Delay.</param>
    public SpecialAbilityHolder setIndicatorDelay(float delay)
    {
        indicatorDelay = delay;
        return this;
    }
}
