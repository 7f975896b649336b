/*
 * Runs the main menu screen. On Start it turns on the graphics/audio and gameplay settings panels
 * so their components load saved settings, and then hides every panel. Button handlers show or
 * hide single panels, open uMyGUI popups by name, open the configured links, or fade out and load
 * a scene. A scene load runs as a coroutine: it turns on the overlay, sets an animator flag, waits
 * until the overlay alpha equals 1, and then loads the scene named by a SceneField.
 */
using System.Collections;
using System.Collections.Generic;
using LapinerTools.uMyGUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{

    [Header("Links")]
    public string updateNewsURL;
    public string discordInviteURL;

    [Header("Panels")]
    public GameObject instantActionPanel;
    public GameObject typesOfSettingsPanel;
    public GameObject graphicsAndAudioPanel;
    public GameObject creditsPanel;
    public GameObject controlsPanel;
    public GameObject gameplaySettingsPanel;

    [Header("Main Menu Button")]
    public GameObject mainMenuButton;
    public SceneField mainMenuScene;

    [Header("Training Button")]
    public GameObject trainingButton;
    public SceneField trainingScene;

    [Header("Overlay Fade")]
    public Image fadeOverlay;
    public Animator fadeAnimator;



    // Start is called before the first frame update
    public void Start()
    {
        // This must run first because it activates the two settings panels. The Close calls below
        // hide them again, so doing it after them would leave both panels open.
        ReloadAllSettings();
        CloseInstantActionPanel();
        CloseSettingsPanel();
        CloseCreditsPanel();
        CloseTypesOfSettingsPanel();
        CloseControlsPanel();
        CloseGameplaySettingsPanel();
    }

    IEnumerator FadeIn()
    {
        fadeOverlay.gameObject.SetActive(true);
        fadeAnimator.SetBool("FadeIn", true);
        // The coroutine finishes once the animator has brought the overlay alpha to exactly 1.
        // Nothing runs after the wait.
        yield return new WaitUntil(() => fadeOverlay.color.a == 1);
    }

    void ReloadAllSettings()
    {


        // Load graphics settings
        graphicsAndAudioPanel.SetActive(true);
        graphicsAndAudioPanel.GetComponent<SettingsMenu>().LoadAllSettings();

        // Load gameplay settings
        gameplaySettingsPanel.SetActive(true);
        gameplaySettingsPanel.GetComponent<GameplaySettingsMenu>().LoadAllSettings();
    }

    public void CloseCreditsPanel()
    {
        creditsPanel.SetActive(false);
    }

    public void OpenCreditsPanel()
    {
        creditsPanel.SetActive(true);
    }
    public void OpenInstantActionPanel()
    {
        instantActionPanel.SetActive(true);
    }

    public void CloseInstantActionPanel()
    {
        instantActionPanel.SetActive(false);
    }

    public void OpenSettingsPanel()
    {
        graphicsAndAudioPanel.SetActive(true);
    }

    public void CloseSettingsPanel()
    {
        graphicsAndAudioPanel.SetActive(false);
    }

    public void OnQuitButtonClick()
    {
        Application.Quit();
    }

    public void OpenTypesOfSettingsPanel()
    {
        typesOfSettingsPanel.SetActive(true);
    }

    public void CloseTypesOfSettingsPanel()
    {
        typesOfSettingsPanel.SetActive(false);
    }

    public void OpenControlsPanel()
    {
        controlsPanel.SetActive(true);
    }

    public void CloseControlsPanel()
    {
        controlsPanel.SetActive(false);
    }

    public void OpenGameplaySettingsPanel()
    {
        gameplaySettingsPanel.SetActive(true);
    }

    public void CloseGameplaySettingsPanel()
    {
        gameplaySettingsPanel.SetActive(false);
    }

    public void OnWorkshopBrowserButton()
    {
        // The popup is chosen by this string, so it has to match a popup name known to
        // uMyGUI_PopupManager.
        uMyGUI_PopupManager.Instance.ShowPopup("steam_ugc_browse");
    }

    public void OnWorkshopUploadButton()
    {
        uMyGUI_PopupManager.Instance.ShowPopup("steam_ugc_upload");
    }


    public void DestroyMainMenuButton()
    {
        // After a Destroy, the Unity null check on the field turns true, so a later call skips
        // both the destroy and a second FadeIn.
        if(mainMenuButton != null)
        {
            Destroy(mainMenuButton);
            StartCoroutine(FadeIn());
        }
    }

    public void OnMainMenuClick()
    {
        StartCoroutine(LoadMainMenu());
    }

    public void OnTrainingClick()
    {
        // The team is written to PlayerPrefs before the fade starts, so it is already stored when
        // the scene switches.
        PlayerPrefs.SetInt("Team", 1);
        StartCoroutine(LoadTraining());
    }

    IEnumerator LoadMainMenu()
    {
        fadeOverlay.gameObject.SetActive(true);
        fadeAnimator.SetBool("FadeOut", true);

        // Loading waits for alpha 1 so the scene changes behind a fully opaque overlay. It uses
        // the FadeOut flag, not FadeIn.
        yield return new WaitUntil(() => fadeOverlay.color.a == 1);

        SceneManager.LoadScene(mainMenuScene.SceneName);
    }

    IEnumerator LoadTraining()
    {
        fadeOverlay.gameObject.SetActive(true);
        fadeAnimator.SetBool("FadeOut", true);

        yield return new WaitUntil(() => fadeOverlay.color.a == 1);


        SceneManager.LoadScene(trainingScene.SceneName);
    }

    public void OnUpdateNewsButton()
    {
        // The link comes from the inspector field.
        Application.OpenURL(updateNewsURL);
    }

    public void OnDiscordButton()
    {
        Application.OpenURL(discordInviteURL);
    }
}
