using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Invector.CharacterController;
using Photon.Pun;

/// <summary>
/// Central lookup for the in-game screens and team flag sprites. Screens that start inactive are
/// found on first request and cached after that.
/// </summary>
public class UIRoot : MonoBehaviour {
    //cached UI references
    BasicPlayerUI playerUI;
    BasicRespawnUI respawnUI;
    BasicEngameUI endgameUI;
    BasicCommandRoseUI commandRoseUI;

    public Sprite neutralFlagIcon;
    /// <summary>
    /// Team sprites stay null until InjectBotContainerDepednencies is called, so their getters can
    /// return null before that.
    /// </summary>
    internal Sprite team0FlagIcon;
    internal Sprite team1FlagIcon;
    public BasicScoreboardUI scoreboardUI;
    public BasicScoreboardUI endgameScoreboardUI;

    public GameObject tankCanvasImagesUIPrefab;
    [HideInInspector]
    public GameObject tankCanvasImagesUI;

    //search for children, but don't activate them until needed
    public GameObject getBasicPlayerUI() {
        if (playerUI == null) {
            // Passing true includes inactive children, which lets hidden screens be found without
            // activating them. If no such child exists, the next line throws.
            playerUI = this.gameObject.GetComponentInChildren<BasicPlayerUI>(true);
        }
        return playerUI.gameObject;
    }

    //search for children, but don't activate them until needed
    public GameObject getBasicRespawnUI() {
        if (respawnUI == null) {
            respawnUI = this.gameObject.GetComponentInChildren<BasicRespawnUI>(true);
        }
        return respawnUI.gameObject;
    }

    //search for children, but don't activate them until needed
    public GameObject getEndgameUI() {
        if (endgameUI == null) {
            endgameUI = this.gameObject.GetComponentInChildren<BasicEngameUI>(true);
        }
        return endgameUI.gameObject;
    }

    public GameObject getCommandRoseUI() {
        if (commandRoseUI == null) {
            commandRoseUI = this.gameObject.GetComponentInChildren<BasicCommandRoseUI>(true);
        }
        return commandRoseUI.gameObject;
    }

    public GameObject getScoreboardUI() {
        return scoreboardUI.gameObject;
    }

    public GameObject getEndgameScoreboardUI() {
        return endgameScoreboardUI.gameObject;
    }

    public Sprite getTeam0FlagSprite() {
        return team0FlagIcon;
    }

    public Sprite getTeam1FlagSprite() {
        return team1FlagIcon;
    }

    public Sprite getNeutralFlagSprite() {
        return neutralFlagIcon;
    }

    public GameObject getTankCanvasImages() {
        return tankCanvasImagesUI;
    }

    private void Awake() {
        // The tank overlay is created with no parent, at the origin, and hidden until a tank needs
        // it.
        tankCanvasImagesUI = Instantiate(tankCanvasImagesUIPrefab, 
                                         Vector3.zero, 
                                         transform.rotation, 
                                         null);
        tankCanvasImagesUI.SetActive(false);
    }

    //this is a weird way to do this, but setting the dependency in the constructor (or any method which would run
    //before the actual object is instantiated) will still be null when the managers which are spawned in the editor 
    //try to access it. Use the BotContainerController start method for this.
    public void InjectBotContainerDepednencies(BotContainerController botContainer) {
        // Copies the team icons from the bot container's per-team prefabs into the flag sprites.
        team0FlagIcon = botContainer.team0Prefabs.teamIcon;
        team1FlagIcon = botContainer.team1Prefabs.teamIcon;
    }
}
