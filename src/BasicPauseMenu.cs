/*
 * Escape toggles a pause menu over the battle UI. Pausing records which of the player, respawn and
 * endgame overlays were visible, hides them and the scoreboard, stops time and frees the cursor.
 * Unpausing restores those overlays and resets the respawn screen. Time stays at 0 if the game is
 * over; otherwise it goes back to 1 and the cursor is relocked unless only the respawn screen is
 * showing. The camera, controls, player overlay and terrain components then reload their settings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using UnityEngine.Audio;
using Invector.CharacterController;

public class BasicPauseMenu : MonoBehaviour
{
    private GameObject basicPlayerUI;
    private GameObject basicRespawnUI;
    private GameObject endgameMenuUI;
    private GameObject scoreboardUI;

    public GameObject pauseMenuUIPrefab;
    private GameObject pauseMenuUI;

    /// <summary>
    /// Visibility snapshot taken by ActivatePauseMenu and used by DeactivatePauseMenu. The
    /// scoreboard is not recorded, so it stays hidden after unpausing.
    /// </summary>
    private bool respawnOn;
    private bool playerUIOn;
    private bool endgameUIOn;


    void Start()
    {
        // Created as a child of this object and left inactive. Its active state is the pause state
        // that Update checks.
        pauseMenuUI = Instantiate(pauseMenuUIPrefab,
            Vector3.zero,
            gameObject.transform.rotation,
            gameObject.transform);
        pauseMenuUI.SetActive(false);
        FindUIObjects();
    }
    void FindUIObjects()
    {
        // FindObjectOfType returns the first UIRoot found in the scene. Each lookup repeats that
        // search.
        basicPlayerUI = FindObjectOfType<UIRoot>().getBasicPlayerUI();
        basicRespawnUI = FindObjectOfType<UIRoot>().getBasicRespawnUI();
        endgameMenuUI = FindObjectOfType<UIRoot>().getEndgameUI();
        scoreboardUI = FindObjectOfType<UIRoot>().getScoreboardUI();
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!pauseMenuUI.activeSelf)
            {
                ActivatePauseMenu();
            }
            else
            {
                DeactivatePauseMenu();
            }
        }
    }

    private void ActivatePauseMenu()
    {
        Time.timeScale = 0;
        if (!Cursor.visible)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
        // The snapshot must come before the SetActive(false) calls below. Otherwise every overlay
        // would be recorded as hidden and none would come back.
        respawnOn = basicRespawnUI.activeSelf;
        playerUIOn = basicPlayerUI.activeSelf;
        endgameUIOn = endgameMenuUI.activeSelf;

        basicPlayerUI.SetActive(false);
        basicRespawnUI.SetActive(false);
        endgameMenuUI.SetActive(false);
        scoreboardUI.SetActive(false);

        pauseMenuUI.SetActive(true);
    }
    private void DeactivatePauseMenu()
    {
        basicPlayerUI.SetActive(playerUIOn);
        basicRespawnUI.SetActive(respawnOn);
        endgameMenuUI.SetActive(endgameUIOn);

        // RestoreRespawnUI(true) runs only when the respawn screen was visible before pausing.
        if (respawnOn)
        {
            basicRespawnUI.GetComponent<BasicRespawnUI>().RestoreRespawnUI(true);
        }
        if (basicRespawnUI.activeSelf)// if deploy screen is active and it's supposed to be, then reset
        {
            basicRespawnUI.GetComponent<BasicRespawnUI>().RestartDeployButtonFill();
        }

        pauseMenuUI.SetActive(false);
        // The end screen stopped time itself, so unpausing over a finished match keeps the time
        // scale at 0.
        if (endgameUIOn && endgameMenuUI.GetComponentInChildren<BasicEngameUI>().gameOver)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;

            // The cursor is relocked when the respawn screen was off or the player overlay was on.
            // For example, respawnOn true and playerUIOn false leave the cursor free for the
            // deploy screen.
            if (!respawnOn || playerUIOn)
            {
                if (Cursor.visible)
                {
                    Cursor.visible = false;
                    Cursor.lockState = CursorLockMode.Locked;
                }
            }
        }
        // Settings are reloaded on both branches, whether or not time resumes.
        InvasiveLoadSettings();
    }

    private void InvasiveLoadSettings()
    {
        ForceCameraFOVLoadSettings();
        ForceCharacterControlsLoadSettings();
        ForceCameraMouseControlsLoadSettings();
        ForcePlayerUIOverlayVisualLoadSettings();
        ForcePostProcessingEffectsLoadSettings();
        ForceTerrainParametersLoadSettings();
        Force3DCrosshairLoadSettings();
    }

    private void Force3DCrosshairLoadSettings()
    {
        GetComponentInParent<vThirdPersonCamera>().Load3DCrosshairSettings();

    }

    private void ForceCameraFOVLoadSettings()
    {
        GetComponentInParent<vThirdPersonCamera>().LoadFOVSettings();
    }

    private void ForceTerrainParametersLoadSettings()
    {
        GetComponentInParent<DetailDistanceIncrease>().LoadAllSettings();
    }

    private void ForcePostProcessingEffectsLoadSettings()
    {
        GetComponentInParent<vThirdPersonCamera>().LoadPostProcessingSettings();
    }
    private void ForceCameraMouseControlsLoadSettings()
    {
        GetComponentInParent<vThirdPersonCamera>().LoadMouseAllSettings();
    }
    private void ForcePlayerUIOverlayVisualLoadSettings()
    {
        BasicPlayerUI playerUI = basicPlayerUI.GetComponent<BasicPlayerUI>();
        if (playerUI != null)
        {
            playerUI.LoadVisualSettings();
        }
    }
    private void ForceBotContainerControllerVisualLoadSettings()
    {
        BotContainerController botContainer = FindObjectOfType<BotContainerController>().GetComponent<BotContainerController>();
        if (botContainer != null)
        {
            botContainer.gameMode.LoadVisualSettings();
        }
    }

    private void ForceCharacterControlsLoadSettings()
    {
        // This looks up the camera on this object itself, while the other reloads use
        // GetComponentInParent.
        vThirdPersonInput playerInput = GetComponent<vThirdPersonCamera>().target.GetComponent<vThirdPersonInput>();
        if (playerInput != null)
        {
            playerInput.LoadAllControls();
        }
        SpectateCamera specCam = FindObjectOfType<SpectateCamera>();
        if (specCam != null)
        {
            specCam.LoadSettings();
        }
    }
}
