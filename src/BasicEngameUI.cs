/*
 * Shows the end-of-battle screen and handles leaving it. Start fades in, reads the demo flag and
 * keeps a hidden copy of the main menu. It also adds a music source, sets the flag icons and the
 * next-battle label, and finds the player and respawn overlays through the parent UIRoot, then
 * hides itself. PopulateEndGameText is the entry point at the end of a match: it fills in the
 * texts, orders the flags winner first, plays victory music, slows time to zero and builds the
 * scoreboard. Both exit buttons set the time scale back to 1, fade out and load a scene. The
 * next-battle path can first save suggested settings through the hidden menu copy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using Invector.CharacterController;

public class BasicEngameUI : MonoBehaviour
{
    public AudioMixerGroup music;
    public AudioClip team0VictoryMusic;
    public AudioClip team1VictoryMusic;
    public BasicScoreboardUI scoreboard;
    public Toggle defaultSettingForNextBattleToggle;
    public GameObject mainMenuPrefabForInvasiveLoading;

    public TextMeshProUGUI ticketsText;
    public TextMeshProUGUI playerStatsText;
    public TextMeshProUGUI victoryTypeText;
    public TextMeshProUGUI nextBattleButtonText;

    [Header("Next level information")]
    public SceneField mainMenuScene;
    public SceneWrapper nextBattleWrapper;

    [Header("Flag sprites")]
    public Image team0FlagImage;
    public Image team1FlagImage;
    [Header("Fadeout")]
    public Image fadeOverlay;
    public Animator fadeAnimator;

    [Header("Per Level")]
    private GameObject basicPlayerUI;
    private GameObject basicRespawnUI;
    private AudioSource musicSource;
    [HideInInspector]
    public bool gameOver = false;
    /// <summary>
    /// Captured once in Start, so every slowdown step in StopTimeAfterSeconds uses the same size. A
    /// delta read live would shrink as the time scale drops.
    /// </summary>
    private float deltaTime;
    public float zeroOutSpeed = 5f;
    private bool demoBuild;
    public void Start()
    {
        deltaTime = Time.deltaTime;
        LoadSettings();
        StartCoroutine(FadeIn());

        GenerateMainMenuInstanceForInvasiveLoading();
        InitializeAudio();
        InitializeTeamFlagIcons();
        InitializeNextBattleButtonText();
        FindUIObjects();

        gameObject.SetActive(false);
    }
    private void LoadSettings()
    {
        // Any non-zero stored value counts as a demo build. Demo builds hide the parent of the
        // next-battle label, which removes the whole button.
        demoBuild = PlayerPrefs.GetInt("demoBuild", 0) == 0 ? false : true;
        if (demoBuild)
        {
            nextBattleButtonText.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }
    private GameObject mainMenuInstance;
    private void GenerateMainMenuInstanceForInvasiveLoading()
    {
        // This copy stays inactive. SetSuggestSettingsForNextBattle borrows its InstantAction to
        // write battle settings before the next scene loads.
        mainMenuInstance = Instantiate(mainMenuPrefabForInvasiveLoading);
        mainMenuInstance.SetActive(false);
    }

    private void InitializeNextBattleButtonText()
    {
        nextBattleButtonText.text = "Continue to " + nextBattleWrapper.mapName;
    }
    private void FindUIObjects()
    {
        // Both lookups go through the nearest UIRoot above this object, so this screen must sit
        // under one.
        basicPlayerUI = GetComponentInParent<UIRoot>().getBasicPlayerUI();
        basicRespawnUI = GetComponentInParent<UIRoot>().getBasicRespawnUI();
    }
    private void InitializeAudio()
    {
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.spatialBlend = 0f;
        musicSource.outputAudioMixerGroup = music;
    }
    private void InitializeTeamFlagIcons()
    {
        team0FlagImage.sprite = gameObject.GetComponentInParent<UIRoot>().team0FlagIcon;
        team1FlagImage.sprite = gameObject.GetComponentInParent<UIRoot>().team1FlagIcon;
    }

    /// <summary>
    /// Lowers time scale to zero step by step, hiding the player and respawn overlays on each step
    /// so nothing re-shows them mid-slowdown. With zeroOutSpeed 5 and a 0.02 s captured delta, each
    /// step removes 0.1, reaching zero in ten steps. The last step does not wait for a fixed update,
    /// which never comes while time is stopped and would resume this after the scale is restored.
    /// </summary>
    IEnumerator StopTimeAfterSeconds()
    {
        while (Time.timeScale > 0)
        {
            basicRespawnUI.SetActive(false);
            basicPlayerUI.SetActive(false);
            Time.timeScale = Mathf.MoveTowards(Time.timeScale, 0, deltaTime * zeroOutSpeed);
            if (Time.timeScale > 0) yield return new WaitForFixedUpdate();
        }
        Time.timeScale = 0;
    }
    private void PlayEndgameMusic(int winningTeam)
    {
        // Any winningTeam other than 0 selects team 1's music.
        musicSource.clip = winningTeam == 0 ? team0VictoryMusic : team1VictoryMusic;
        musicSource.Play();
    }

    void EnableMouseCursor()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    /// <summary>
    /// The text stays unchanged for any winningTeam other than 0 or 1, or for any victory type
    /// other than the two checked here.
    /// </summary>
    private void PopulateVictoryTypeText(int team0Tickets, int team1Tickets, string team0Name, string team1Name, VictoryType victoryType, int winningTeam)
    {
        if (victoryType == VictoryType.ELIMINATION)
        {
            if (winningTeam == 0)
            {
                victoryTypeText.text = team0Name + " forces eliminated all enemy troops";
            }
            if (winningTeam == 1)
            {
                victoryTypeText.text = team1Name + " forces eliminated all enemy troops";
            }
        }
        if (victoryType == VictoryType.FLAGSCAPTURED)
        {
            if (winningTeam == 0)
            {
                victoryTypeText.text = team0Name + " forces captured all control points";
            }
            if (winningTeam == 1)
            {
                victoryTypeText.text = team1Name + " forces captured all control points";
            }
        }
    }

    /// <summary>
    /// The winner's tickets come first. For example, if team 1 wins holding 120 tickets against 0,
    /// the text is its name, " Forces Victorious!", then "120 - 0" on the next line.
    /// </summary>
    private void PopulateEndGameTextHelper(int team0Tickets, int team1Tickets, string team0Name, string team1Name, int winningTeam)
    {
        if (winningTeam == 0)
        {
            ticketsText.text = team0Name + " Forces Victorious!\n" + team0Tickets.ToString() + " - " + team1Tickets.ToString();
        }
        if (winningTeam == 1)
        {
            ticketsText.text = team1Name + " Forces Victorious!\n" + team1Tickets.ToString() + " - " + team0Tickets.ToString();
        }
    }

    public void PopulateEndGameText(int team0Tickets, int team1Tickets, string team0Name, string team1Name, VictoryType victoryType, int winningTeam, BasicBotStats playerStats)
    {
        // Set before anything else, so the flag is already true if the pause menu opens during the
        // slowdown.
        gameOver = true;
        gameObject.SetActive(true);
        // Overlays are hidden here and again on every slowdown step, so nothing shows them behind
        // the results.
        basicRespawnUI.SetActive(false);
        basicPlayerUI.SetActive(false);
        PopulateEndGameTextHelper(team0Tickets, team1Tickets, team0Name, team1Name, winningTeam);
        PopulateVictoryTypeText(team0Tickets, team1Tickets, team0Name, team1Name, victoryType, winningTeam);
        PopulatePlayerStatsText(playerStats);
        SwitchFlagIconsToMatchWinningTeam(winningTeam);
        EnableMouseCursor();
        PlayEndgameMusic(winningTeam);
        // Time is stopped only after the music starts and the texts are filled in. The screen
        // stays frozen on the results until a button sets the scale back to 1.
        StartCoroutine(StopTimeAfterSeconds());
        // The scoreboard takes the BasicPlayerUI component from the player overlay found in
        // FindUIObjects.
        scoreboard.EnableAndGenerateScoreboard(basicPlayerUI.GetComponent<BasicPlayerUI>());
    }

    void PopulatePlayerStatsText(BasicBotStats playerStats)
    {
        playerStatsText.text = playerStats.displayName + " - Kills: " + playerStats.kills + "\tDeaths: " + playerStats.deaths;
    }

    /// <summary>
    /// When team 1 wins the sprites swap, so the first image shows the winner's flag. This matches
    /// the winner-first order of the ticket text.
    /// </summary>
    void SwitchFlagIconsToMatchWinningTeam(int winningTeam)
    {
        if (winningTeam == 1)
        {
            Sprite tempSpriteHolder = team0FlagImage.sprite;
            team0FlagImage.sprite = team1FlagImage.sprite;
            team1FlagImage.sprite = tempSpriteHolder;
        }
    }
    public void OnMainMenuButtonClick()
    {
        Debug.Log("Setting timescale to 1");
        // StopTimeAfterSeconds leaves the time scale at 0, so it is set back to 1 before the fade
        // coroutine starts.
        Time.timeScale = 1;
        Debug.Log("Loading main menu...");
        StartCoroutine(LoadMainMenuOnFade());
    }

    public void OnNextBattleButtonClick()
    {
        // Suggested settings are saved before the load begins, so the next battle starts with
        // them.
        if (defaultSettingForNextBattleToggle.isOn)
        {
            SetSuggestSettingsForNextBattle();
        }
        Debug.Log("Setting timescale to 1");
        Time.timeScale = 1;
        Debug.Log("Loading next battle");
        StartCoroutine(LoadNextLevelOnFade());
    }

    private IEnumerator LoadMainMenuOnFade()
    {
        fadeOverlay.gameObject.SetActive(true);
        fadeAnimator.SetBool("FadeIn", false);
        fadeAnimator.SetBool("FadeOut", true);
        // Waits until the overlay alpha is exactly 1, which depends on the fade-out animation
        // ending fully opaque. The scene loads only after that.
        yield return new WaitUntil(() => { return fadeOverlay.color.a == 1f; });
        SceneManager.LoadScene(mainMenuScene.SceneName);
    }

    private IEnumerator FadeIn()
    {
        fadeOverlay.gameObject.SetActive(true);
        fadeAnimator.SetBool("FadeIn", true);
        yield return new WaitUntil(() => { return fadeOverlay.color.a == 1f; });
    }

    private IEnumerator LoadNextLevelOnFade()
    {
        fadeOverlay.gameObject.SetActive(true);
        fadeAnimator.SetBool("FadeIn", false);
        fadeAnimator.SetBool("FadeOut", true);
        yield return new WaitUntil(() => { return fadeOverlay.color.a == 1f; });
        SceneManager.LoadScene(nextBattleWrapper.scene);
    }

    void SetSuggestSettingsForNextBattle()
    {
        Debug.Log("Setting suggested settings for next battle");
        // The menu copy and its InstantAction are turned on while they are used, then off again.
        // GetComponentInChildren with true finds the InstantAction even while it is inactive. The
        // steps run in order: select the map that matches nextBattleWrapper, apply the suggested
        // settings, then save them.
        mainMenuInstance.gameObject.SetActive(true);
        var instantAction = mainMenuInstance.GetComponentInChildren<InstantAction>(true);
        instantAction.gameObject.SetActive(true);
        instantAction.FindAndSetCurrentlySelectedMapIndexBasedOnSceneWrapper(nextBattleWrapper);
        instantAction.OnSuggestedSettingsButtonClick();
        instantAction.SaveAllBattleSettings();
        instantAction.gameObject.SetActive(false);
        mainMenuInstance.gameObject.SetActive(false);
    }
}
