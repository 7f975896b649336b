/*
 * Holds a character's weapons as child objects and keeps at most one of them active.
 * InstantiateWeapons adds children and calls InitializeWeapons, which activates the first child
 * and caches its BasicShoot. SelectWeapon then steps the index with wraparound and starts
 * ActivateWeapons to swap the active child, carry over firespot and 3D crosshair, refresh the UI
 * and drive the animator. The remaining methods apply a setting to the BasicShoot on every child,
 * so each child must carry one.
 */
using Invector.CharacterController;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasicWeaponContainer : MonoBehaviour
{
    public GameObject weapon;
    /// <summary>
    /// Index into the container's children; -1 marks a container left empty by InstantiateWeapons.
    /// </summary>
    int selectedWeapon = 0;
    int previousWeapon;
    private bool weaponSwapCRRunning = false;
    private Coroutine weaponSwapCR;
	private BasicShoot basicShoot;
	Animator animator;
	BasicPlayerUI basicPlayerUI;
	private float weaponDrawDelay = 0.15f;

	/// <summary>
	/// To be used by non-character controller entities to instantiate and ready a list of wepaons
	/// </summary>
	/// <param name="weapons"></param>
	public void InstantiateWeapons(List<GameObject> weapons)
	{
        for (int i = 0; i < weapons.Count; i++)
        {
			// Each weapon is parented here with a kinematic Rigidbody of mass 20 and a disabled
			// convex MeshCollider, so it neither simulates nor collides while held.
			GameObject weapon = Instantiate(weapons[i], transform.position, transform.rotation, transform);
			weapon.AddComponent<Rigidbody>().mass = 20;
			weapon.AddComponent<MeshCollider>().convex = true;
			weapon.GetComponent<Rigidbody>().isKinematic = true;
			weapon.GetComponent<MeshCollider>().enabled = false;
        }
		// childCount also counts children that existed before this call, so the warning appears
		// only when the container ends up with none at all.
		if(transform.childCount > 0)
			InitializeWeapons();
		else
        {
			selectedWeapon = -1;
			Debug.LogWarning("Weapon container on " + gameObject.name + " is empty. Was this intentional?");
		}
	}

	public virtual void SelectWeapon(bool value, Animator animator)
	{
		SetAnimator(animator);
		previousWeapon = selectedWeapon;
		if (value)
		{
			// The index wraps at both ends: with three weapons, next from 2 gives 0 and previous
			// from 0 gives 2.
			if (selectedWeapon >= transform.childCount - 1)
				selectedWeapon = 0;
			else
				selectedWeapon++;
		}
		else
		{
			if (selectedWeapon <= 0)
				selectedWeapon = transform.childCount - 1;
			else
				selectedWeapon--;
		}
		if (weaponSwapCRRunning)
		{
			// Stops the swap still in progress, so that only the newest one clears the flag.
			StopCoroutine(weaponSwapCR);
		}

		weaponSwapCR = StartCoroutine(ActivateWeapons());
	}

	public void ResetAllWeaponAmmo()
    {
		for (int i = 0; i < transform.childCount; i++)
		{
			BasicShoot shoot = transform.GetChild(i).gameObject.GetComponent<BasicShoot>();
			shoot.currentAmmo = shoot.capacity;
			// The reserve is rebuilt from capacity, so capacity 30 with a multiplier of 4 gives
			// 120.
			shoot.ammoReserve = shoot.maxAmmoReserveMultiplier * shoot.capacity;
			shoot.ZeroOutTracerIndex();
		}
	}

	IEnumerator ActivateWeapons()
	{
		weaponSwapCRRunning = true;
		// No swap happens when the index is unchanged, as with a single weapon, or when the
		// container is empty; the flag still stays set for the draw delay.
		if (previousWeapon != selectedWeapon && selectedWeapon != -1)
		{
			int i = 0;
			foreach (Transform weapon in transform)
			{
				if (i == selectedWeapon)
				{
					weapon.gameObject.SetActive(true);
					this.weapon = weapon.gameObject;
					// firespot and crosshair3D are read from the previous weapon's BasicShoot, so
					// they must be copied before basicShoot is reassigned two lines below.
					weapon.gameObject.GetComponent<BasicShoot>().firespot = basicShoot.firespot;
					weapon.gameObject.GetComponent<BasicShoot>().crosshair3D = basicShoot.crosshair3D;
					basicShoot = weapon.GetComponent<BasicShoot>();
					basicShoot.PlayHolsterSFX();
					if(basicPlayerUI != null)
						basicPlayerUI.UpdateAmmoValues(basicShoot.currentAmmo, basicShoot.ammoReserve);
					if (animator != null)
						animator.SetInteger("WeaponType", basicShoot.weaponType);
					if (animator != null)
						animator.SetTrigger("IsDrawingWeapon");
				}
				else
					weapon.gameObject.SetActive(false);
				i++;
			}
		}
		// weaponSwapCRRunning stays true for weaponDrawDelay, 0.15 seconds, after the swap.
		yield return new WaitForSeconds(weaponDrawDelay);
		weaponSwapCRRunning = false;
	}

	internal void SetAnimator(Animator animator)
    {
		this.animator = animator;
    }

	internal BasicShoot GetBasicShoot()
    {
		return basicShoot;
    }

	internal void SetBasicPlayerUI(BasicPlayerUI basicPlayerUI)
	{
		this.basicPlayerUI = basicPlayerUI;
	}

	/// <summary>
	/// Activates only the first child, deactivates the rest, and caches the first child's
	/// BasicShoot for firing, UI and later swaps.
	/// </summary>
	private void InitializeWeapons()
    {
		int i = 0;
		foreach (Transform weapon in transform)
		{
			if (i == 0) // if this is the first weapon...
			{
				weapon.gameObject.SetActive(true);

				this.weapon = weapon.gameObject;

				basicShoot = weapon.GetComponent<BasicShoot>();
				if (animator != null)
					animator.SetInteger("WeaponType", basicShoot.weaponType);

				if (basicShoot == null)
					Debug.LogError("WeaponContainer contained gameObject that did NOT have a BasicShoot script.");

				if (basicPlayerUI != null && basicShoot != null)
					basicPlayerUI.UpdateAmmoValues(basicShoot.currentAmmo, basicShoot.ammoReserve);
			}
			else
				weapon.gameObject.SetActive(false);
			i++;
		}
	}

	internal void SetAllWeaponsIsPlayer(bool value)
    {
		for(int i = 0; i < transform.childCount; i++)
        {
			transform.GetChild(i).GetComponent<BasicShoot>().SetIsPlayerWeapon(value);
        }
    }

	/// <summary>
	/// Instantiates bullet casings for all weapons as children
	/// </summary>
	public void EnableCasingsOnWeapons()
    {
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).GetComponent<BasicShoot>().InitializeCasingPool();
		}
	}

	/// <summary>
	/// Destroys all the casings instantiated for all weapons as children
	/// </summary>
	public void DestroyCasingsOnWeapons()
    {
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).GetComponent<BasicShoot>().DestroyCasings();
		}
	}

	/// <summary>
	/// Acts only on the weapon field, which holds the currently active child.
	/// </summary>
	public bool isWeaponActiveSelf()
    {
		return weapon.activeSelf;
    }

	public void SetWeaponFirespot(GameObject firespot)
    {
		weapon.GetComponent<BasicShoot>().firespot = firespot;
    }

    internal void Set3DCrosshair(Transform crosshair3D)
    {
        weapon.GetComponent<BasicShoot>().crosshair3D = crosshair3D;
    }

	public void SetShadowCastingOnAllWeapons(bool value)
    {
		for(int i = 0; i < transform.childCount; i++)
        {
			GameObject child = transform.GetChild(i).gameObject;
            MeshRenderer mesh = child.GetComponent<MeshRenderer>();
            if (mesh != null)
            {
                mesh.shadowCastingMode = (value) ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
            }
            // GetComponentsInChildren also returns the child's own renderer, so the root mesh and
            // all nested meshes end up with the same shadow mode.
            MeshRenderer[] meshes = child.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer child_mesh in meshes)
            {
                child_mesh.shadowCastingMode = (value) ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }
    }

	/// <summary>
	/// Flags every weapon, active or not, so a later swap keeps the first-person setting.
	/// </summary>
	public void SetIsWeaponBeingUsedInFirstPerson(bool value)
    {
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.GetComponent<BasicShoot>().isBeingUsedInFirstPerson = value;
		}
	}
}
