using UnityEngine;
using Invector.CharacterController;

using UnityEngine.SceneManagement;

/// <summary>
/// Trigger volume that opens its tutorial canvas while a third-person player stands inside. Its
/// indicator is hidden on the first entry and never shown again here.
/// </summary>
public class TutorialZone : MonoBehaviour {
    public TutorialUI tutorialCanvas;
    public TutorialType type;
    public GameObject indicator;
    private bool playerInZone;
    private vThirdPersonController player;

    void Update() {
        SetOverlayEnablementOnTimescaleChange();
    }

    /// <summary>
    /// Only colliders carrying a vThirdPersonController count. Other objects pass through without
    /// touching the canvas.
    /// </summary>
    void OnTriggerEnter(Collider other) {
        vThirdPersonController tpc = other.gameObject.GetComponent<vThirdPersonController>();
        if (tpc != null) {
            player = tpc;
            playerInZone = true;
            // Assumes the player object also carries vThirdPersonInput, because the canvas reads
            // key bindings from it.
            tutorialCanvas.EnableTutorialCanvas(type, tpc.GetComponent<vThirdPersonInput>());
            indicator.SetActive(false);
        }
    }

    void OnTriggerExit(Collider other) {
        vThirdPersonController tpc = other.gameObject.GetComponent<vThirdPersonController>();
        if (tpc != null) {
            player = null;
            playerInZone = false;
            tutorialCanvas.DisableTutorialCanvas();
        }
    }

    /*
    * This adds or removes the tutorial overlay based on the current timeScale. This fixes an issue where the tutorial
    * overlay remains flickering rapidly on screen because the player remains in the trigger zone.
    */
    void SetOverlayEnablementOnTimescaleChange() {
        // Only timeScale values of exactly 0 or 1 are acted on. Any other scale leaves the overlay
        // as it is.
        if (playerInZone) {
            // if the tutorial is enabled and the player is in the zone while timescale is changed to 0, disable overlay
            if (Time.timeScale == 0 && tutorialCanvas.gameObject.activeSelf) {
                tutorialCanvas.DisableTutorialCanvas();
            }
            // if the tutorial is disabled and the player is in the zone while timescale is changed to 1, enable overlay
            if (Time.timeScale == 1 && !tutorialCanvas.gameObject.activeSelf) {
                // Uses the player stored on entry. That player is cleared on exit together with
                // playerInZone, so it is set whenever this runs.
                tutorialCanvas.EnableTutorialCanvas(type, player.GetComponent<vThirdPersonInput>());
            }
        }
    }
}
