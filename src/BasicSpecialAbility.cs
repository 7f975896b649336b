/*
 * Turns the ability stored in abilityHolder into an in-world effect for the character this
 * component sits on. ActivateSpecialAbility checks the holder's type and, for targeted abilities,
 * picks a point: a raycast along targetObject's forward axis when targetObject has a
 * vThirdPersonCamera in its parents, otherwise targetObject's own position. It then calls the
 * matching private method, which plays an animator trigger and instantiates the holder's prefab
 * with the controller passed on as damage source. It also places the holder's position indicator
 * at that point for the holder's indicator delay. Every path reads the controller cached in Start,
 * so abilities must not be activated before Start has run.
 */
using Invector.CharacterController;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasicSpecialAbility : MonoBehaviour
{
    [Header("Holder Object")]
    public SpecialAbilityHolder abilityHolder;

    /// <summary>
    /// Controller on this same GameObject, fetched in Start; it supplies the animator, capsule
    /// height and health used here, and is the damage source handed to every spawned unit.
    /// </summary>
    private vThirdPersonController cc;
    // Start is called before the first frame update
    void Start()
    {
        cc = GetComponent<vThirdPersonController>();
    }

    /// <summary>
    /// Spawns one bombing aircraft behind the player and aims it at strikePoint. The spawn point
    /// takes the player's world x and z plus an integer offset from -200 to 199 each, sits 40 units
    /// above strikePoint, then is pushed 1000 to 1999 units back along the player's facing.
    /// Example: player at the origin facing +z, strikePoint y of 5, offsets +50 and -30 and a
    /// pushback of 1500 give (50, 45, -1530).
    /// </summary>
    public void SingleBombingStrike(Vector3 strikePoint)
    {
        cc.animator.SetTrigger("isInteracting");
        Vector3 unitSpawnPos = new Vector3(transform.position.x + Random.Range(-200, 200), strikePoint.y + 40, transform.position.z + Random.Range(-200, 200)) - transform.forward * Random.Range(1000, 2000);
        // Draws the flight line in the editor for 60 seconds.
        Debug.DrawLine(strikePoint, unitSpawnPos, Color.red, 60);
        // Spawned with the player's rotation; the holder's prefab must carry an AirplaneBombingRun
        // component, since the next lines use it without a null check.
        GameObject air = Instantiate(abilityHolder.getPrefab(), unitSpawnPos, transform.rotation);
        air.GetComponent<AirplaneBombingRun>().target = strikePoint;
        air.GetComponent<AirplaneBombingRun>().FaceTarget();
        air.GetComponent<AirplaneBombingRun>().damageSource = cc;
    }
    /// <summary>
    /// Puts down a projectile object in front of the player
    /// </summary>
    /// <param name="projectilePrefab">The prefab being thrown</param>
    public virtual IEnumerator ThrowProjectileTowardCamera(GameObject projectilePrefab, GameObject camera)
    {
        // Started as a coroutine by ActivateSpecialAbility for supply abilities; it triggers the
        // put-down animation and only spawns after the wait.
        cc.animator.SetTrigger("IsPuttingDown");

        yield return new WaitForSeconds(0.6f);  // halt animation to line up with putting something down

        // Spawns one unit ahead of the player at half the capsule height, with the player's
        // rotation; a capsule height of 1.8 puts it 0.9 above the player's pivot.
        GameObject projectile = Instantiate(projectilePrefab, transform.position + transform.forward + transform.up * (cc._capsuleCollider.height / 2), transform.rotation);
    }
    /// <summary>
    /// Puts down a projectile object in front of the player, facing a target
    /// </summary>
    /// <param name="projectilePrefab">The prefab being thrown</param>
    public virtual IEnumerator ThrowProjectileAtTarget(GameObject projectilePrefab, GameObject targetObject)
    {
        cc.animator.SetTrigger("IsPuttingDown");

        yield return new WaitForSeconds(0.6f);  // halt animation to line up with putting something down

        GameObject projectile = Instantiate(projectilePrefab, transform.position + transform.forward + transform.up * (cc._capsuleCollider.height / 2), transform.rotation);
        // The object is turned toward where the target is at the moment of spawning and is not
        // re-aimed later.
        projectile.transform.LookAt(targetObject.transform.position);
    }
    /// <summary>
    /// Same flow as SingleBombingStrike with a wider, higher spawn: x offset -2000 to 1999, z
    /// offset -1000 to 999, 2000 units above strikePoint, and only 100 to 299 units back along the
    /// player's facing. The prefab must carry AirplaneStrafingRun.
    /// </summary>
    private void SingleStrafingRun(Vector3 strikePoint)
    {
        cc.animator.SetTrigger("isInteracting");
        Vector3 unitSpawnPos = new Vector3(transform.position.x + Random.Range(-2000, 2000), strikePoint.y + 2000, transform.position.z + Random.Range(-1000, 1000)) - transform.forward * Random.Range(100, 300);
        Debug.DrawLine(strikePoint, unitSpawnPos, Color.red, 60);
        GameObject air = Instantiate(abilityHolder.getPrefab(), unitSpawnPos, transform.rotation);
        air.GetComponent<AirplaneStrafingRun>().target = strikePoint;
        air.GetComponent<AirplaneStrafingRun>().FaceTarget();
        air.GetComponent<AirplaneStrafingRun>().damageSource = cc;
    }
    /// <summary>
    /// Spawns the holder's prefab 1000 units above strikePoint with the same horizontal spread as
    /// the strafing run and points its BasicSuicidePlane at strikePoint.
    /// </summary>
    private void Kamakazi(Vector3 strikePoint)
    {
        cc.animator.SetTrigger("isInteracting");
        Vector3 unitSpawnPos = new Vector3(transform.position.x + Random.Range(-2000, 2000), strikePoint.y + 1000, transform.position.z + Random.Range(-1000, 1000)) - transform.forward * Random.Range(100, 300);
        Debug.DrawLine(strikePoint, unitSpawnPos, Color.red, 60);
        GameObject air = Instantiate(abilityHolder.getPrefab(), unitSpawnPos, transform.rotation);
        air.GetComponent<BasicSuicidePlane>().target = strikePoint;
        air.GetComponent<BasicSuicidePlane>().FaceTarget();
        air.GetComponent<BasicSuicidePlane>().damageSource = cc;
    }
    /// <summary>
    /// Spawns the holder's prefab 350 units above strikePoint with the strafing-run spread and
    /// hands strikePoint and the controller to its BasicV2Rocket.
    /// </summary>
    private void V2Rocket(Vector3 strikePoint)
    {
        cc.animator.SetTrigger("isInteracting");
        Vector3 unitSpawnPos = new Vector3(transform.position.x + Random.Range(-2000, 2000), strikePoint.y + 350, transform.position.z + Random.Range(-1000, 1000)) - transform.forward * Random.Range(100, 300);
        Debug.DrawLine(strikePoint, unitSpawnPos, Color.red, 60);
        GameObject air = Instantiate(abilityHolder.getPrefab(), unitSpawnPos, transform.rotation);
        air.GetComponent<BasicV2Rocket>().target = strikePoint;
        air.GetComponent<BasicV2Rocket>().damageSource = cc;
    }
    /// <summary>
    /// Heals the controller by three quarters of originalHealth, so 75 when originalHealth is 100.
    /// </summary>
    private void FirstAid(Vector3 dosentMatter)
    {
        cc.animator.SetTrigger("IsWipingSweat");
        cc.AddHealth(cc.originalHealth*0.75f);
    }
    /// <summary>
    /// Places the holder's prefab 100 units straight above strikePoint, rotated so its forward axis
    /// points up. It hands the controller to every ArtillerySpawner beneath it and removes the
    /// whole object after 20 seconds.
    /// </summary>
    private void ArtilleryStrike(Vector3 strikePoint)
    {
        cc.animator.SetTrigger("IsThrowingGrenade");
        GameObject air = Instantiate(abilityHolder.getPrefab(), strikePoint + Vector3.up * 100, Quaternion.LookRotation(Vector3.up));
        ArtillerySpawner[] artillery = air.GetComponentsInChildren<ArtillerySpawner>();
        foreach(ArtillerySpawner spawner in artillery)
        {
            spawner.damageSource = cc;
        }
        Destroy(air, 20);
    }

    /// <summary>
    /// Routes one activation by ability type. In the camera case a raycast that hits nothing makes
    /// a targeted ability do nothing at all, with no strike and no indicator.
    /// </summary>
    internal void ActivateSpecialAbility(GameObject targetObject)
    {
        // Artillery Ability
        // If using thirdpersoncamera, use raycasting from camera
        if (abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.MORTAR_STRIKE)
        {
            // A vThirdPersonCamera anywhere up the hierarchy marks targetObject as the player's
            // camera, so its forward ray gives the aim point.
            if (targetObject.GetComponentInParent<vThirdPersonCamera>() != null)
            {
                if (Physics.Raycast(targetObject.transform.position, targetObject.transform.forward, out RaycastHit hit))
                {
                    ArtilleryStrike(hit.point);
                    // The indicator keeps the indicator prefab's own rotation and is destroyed
                    // after the holder's indicator delay.
                    Destroy(Instantiate(abilityHolder.getAbilityPositionIndicator(), hit.point, abilityHolder.getAbilityPositionIndicator().transform.rotation), abilityHolder.getIndicatorDelay());
                }
            }
            // Otherwise, use transform position for point
            else
            {
                // Non-camera callers pass the object to strike, so its current position is used
                // without a raycast.
                ArtilleryStrike(targetObject.transform.position);
                Destroy(Instantiate(abilityHolder.getAbilityPositionIndicator(), targetObject.transform.position, abilityHolder.getAbilityPositionIndicator().transform.rotation), abilityHolder.getIndicatorDelay());
            }
        }
        // Airstrike ability
        // If using thirdpersoncamera, use raycasting from camera
        if (abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.BOMBING_RUN)
        {
            if (targetObject.GetComponentInParent<vThirdPersonCamera>() != null)
            {
                if (Physics.Raycast(targetObject.transform.position, targetObject.transform.forward, out RaycastHit hit))
                {
                    SingleBombingStrike(hit.point);
                    Destroy(Instantiate(abilityHolder.getAbilityPositionIndicator(), hit.point, abilityHolder.getAbilityPositionIndicator().transform.rotation), abilityHolder.getIndicatorDelay());
                }
            }
            // Otherwise use transform position for point
            else
            {
                SingleBombingStrike(targetObject.transform.position);
                Destroy(Instantiate(abilityHolder.getAbilityPositionIndicator(), targetObject.transform.position, abilityHolder.getAbilityPositionIndicator().transform.rotation), abilityHolder.getIndicatorDelay());
            }
        }
        // Strafing ability
        // If using thirdpersoncamera, use raycasting from camera
        if (abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.STRAFING_RUN)
        {
            if (targetObject.GetComponentInParent<vThirdPersonCamera>() != null)
            {
                if (Physics.Raycast(targetObject.transform.position, targetObject.transform.forward, out RaycastHit hit))
                {
                    SingleStrafingRun(hit.point);
                    Destroy(Instantiate(abilityHolder.getAbilityPositionIndicator(), hit.point, abilityHolder.getAbilityPositionIndicator().transform.rotation), abilityHolder.getIndicatorDelay());
                }
            }
            // Otherwise, use transform position for point
            else
            {
                SingleStrafingRun(targetObject.transform.position);
                Destroy(Instantiate(abilityHolder.getAbilityPositionIndicator(), targetObject.transform.position, abilityHolder.getAbilityPositionIndicator().transform.rotation), abilityHolder.getIndicatorDelay());
            }
        }
        // Supply ability
        if (abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.AMMO_BOX || abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.MEDKIT || abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.DEPLOYABLE_SANDBAGS)
        {
            // Camera users get the object put down facing the player's own direction; other
            // callers get it turned toward targetObject.
            if (targetObject.GetComponentInParent<vThirdPersonCamera>() != null)
            {
                StartCoroutine(ThrowProjectileTowardCamera(abilityHolder.getPrefab(), targetObject));
            }
            // Otherwise, face the target
            else
            {
                StartCoroutine(ThrowProjectileAtTarget(abilityHolder.getPrefab(), targetObject));
            }
        }
        // First aid ability
        if (abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.FIRST_AID)
        {
            // First aid needs no target, so targetObject is not consulted.
            FirstAid(Vector3.zero);
        }
        // Kamakazi ability
        // If using thirdpersoncamera, use raycasting from camera
        if (abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.KAMAKAZI)
        {
            if (targetObject.GetComponentInParent<vThirdPersonCamera>() != null)
            {
                if (Physics.Raycast(targetObject.transform.position, targetObject.transform.forward, out RaycastHit hit))
                {
                    Kamakazi(hit.point);
                    Destroy(Instantiate(abilityHolder.getAbilityPositionIndicator(), hit.point, abilityHolder.getAbilityPositionIndicator().transform.rotation), abilityHolder.getIndicatorDelay());
                }
            }
            // Otherwise use transform position for point
            else
            {
                Kamakazi(targetObject.transform.position);
                Destroy(Instantiate(abilityHolder.getAbilityPositionIndicator(), targetObject.transform.position, abilityHolder.getAbilityPositionIndicator().transform.rotation), abilityHolder.getIndicatorDelay());
            }
        }
        // V2 Rocket ability
        if (abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.V2_ROCKET)
        {
            if (targetObject.GetComponentInParent<vThirdPersonCamera>() != null)
            {
                if (Physics.Raycast(targetObject.transform.position, targetObject.transform.forward, out RaycastHit hit))
                {
                    V2Rocket(hit.point);
                    Destroy(Instantiate(abilityHolder.getAbilityPositionIndicator(), hit.point, abilityHolder.getAbilityPositionIndicator().transform.rotation), abilityHolder.getIndicatorDelay());
                }
            }
            // Otherwise use transform position for point
            else
            {
                V2Rocket(targetObject.transform.position);
                Destroy(Instantiate(abilityHolder.getAbilityPositionIndicator(), targetObject.transform.position, abilityHolder.getAbilityPositionIndicator().transform.rotation), abilityHolder.getIndicatorDelay());
            }
        }
    }
}
