/*
 * Repairs vehicles that enter its trigger to full durability, plays a sound and destroys any dying
 * effect. The list holds vehicles repaired during their current stay. Leaving removes them, so a
 * vehicle is repaired once per visit and again on re-entry.
 */
using System.Collections.Generic;
using UnityEngine;
using Invector.CharacterController;
using RenveVex.KTP;

public class VehicleDepot : MonoBehaviour
{
    public AudioSource source;
    private List<BasicVehicle> tanks = new List<BasicVehicle>();

    private void OnTriggerEnter(Collider other) {
        BasicVehicle bv = other.GetComponentInChildren<BasicVehicle>();
        if (bv == null) {
            bv = other.GetComponentInParent<BasicVehicle>();
        }
        if (bv != null && !tanks.Contains(bv)) {
            // Destroyed vehicles, with durability 0 or less, and undamaged ones are skipped and
            // not listed.
            if (bv.dcs.durability > 0 && bv.dcs.durability < bv.dcs.originalDurability) {
                tanks.Add(bv);
                bv.dcs.durability = bv.dcs.originalDurability;
                source.Play();
                if (bv.dcs.getDyingEffect() != null) {
                    Destroy(bv.dcs.getDyingEffect());
                }
            }
        }
    }

    private void OnTriggerExit(Collider other) {
        BasicVehicle bv = other.GetComponentInChildren<BasicVehicle>();
        if (bv == null) {
            bv = other.GetComponentInParent<BasicVehicle>();
        }
        if (bv != null && tanks.Contains(bv)) {
            tanks.Remove(bv);
        }
    }
}
