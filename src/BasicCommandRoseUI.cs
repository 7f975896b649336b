/*
 * A command menu whose buttons send squad orders to a vThirdPersonCommandInput and show the
 * current order in a label. AssignCallbacksToCommandInput must run before any button does
 * anything, since it binds every click handler to the given input. TurnOn and TurnOff show or hide
 * the menu and free or lock the mouse cursor with it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityStandardAssets.ImageEffects;

public class BasicCommandRoseUI : MonoBehaviour
{
    public Button followMeButton;
    public Button moveToPositionButton;
    public Button holdPositionsButton;
    public Button dismissButton;
    public Button takeCoverButton;
    public Button getUpButton;
    /// <summary>
    /// Second button bound to the same MakeBotsStandup call as getUpButton.
    /// </summary>
    public Button getUpButton1;
    public Button recruitButton;

    public TextMeshProUGUI currentOrderText;

    /// <summary>
    /// Awake hides the menu at load but still writes the label, so it reads "Current Order: Follow"
    /// before any order is given.
    /// </summary>
    public void Awake()
    {
        gameObject.SetActive(false);
        InitializeCurrentOrderText();
    }
    void InitializeCurrentOrderText()
    {
        SetCurrentOrderText("Follow");
    }
    public void SetCurrentOrderText(string text)
    {
        currentOrderText.text = "Current Order: " + text;
    }
    private CursorLockMode previousCursorLockMode;
    private float previousTimeScale = 1f;
    /// <summary>
    /// Listeners are cleared first so that a repeat call with another input replaces the old
    /// bindings. Without this, one click would command the bots of every input ever assigned. The
    /// menu ends up hidden, so TurnOn is still needed to show it.
    /// </summary>
    public void AssignCallbacksToCommandInput(vThirdPersonCommandInput input)
    {
        gameObject.SetActive(true);

        followMeButton.onClick.RemoveAllListeners();
        dismissButton.onClick.RemoveAllListeners();
        holdPositionsButton.onClick.RemoveAllListeners();
        moveToPositionButton.onClick.RemoveAllListeners();
        takeCoverButton.onClick.RemoveAllListeners();
        getUpButton.onClick.RemoveAllListeners();
        getUpButton1.onClick.RemoveAllListeners();
        recruitButton.onClick.RemoveAllListeners();

        // A UnityEvent invokes listeners in the order they were added, so each order reaches the
        // bots before the label or node colour changes.
        moveToPositionButton.onClick.AddListener(() => input.MakeBotsGoToPositionAtCrosshair());
        followMeButton.onClick.AddListener(() => input.MakeBotsFollowThisCC());
        dismissButton.onClick.AddListener(() => input.DismissAllControlledBots());
        holdPositionsButton.onClick.AddListener(() => input.MakeBotsHoldPosition());
        takeCoverButton.onClick.AddListener(() => input.MakeBotsTakeCover());
        getUpButton.onClick.AddListener(() => input.MakeBotsStandup());
        getUpButton1.onClick.AddListener(() => input.MakeBotsStandup());
        recruitButton.onClick.AddListener(() => input.MakeBotsJoinSquad());

        // Only Move, Follow and Hold change the label. Dismiss, cover, stand up and recruit leave
        // the previous order text in place.
        moveToPositionButton.onClick.AddListener(() => SetCurrentOrderText("Move"));
        followMeButton.onClick.AddListener(() => SetCurrentOrderText("Follow"));
        holdPositionsButton.onClick.AddListener(() => SetCurrentOrderText("Hold"));

        // Node colour per order: blue for Move, green for Follow, red for Hold.
        moveToPositionButton.onClick.AddListener(() => input.SetCommandedSoldierNodeProperties(true, Color.blue));
        followMeButton.onClick.AddListener(() => input.SetCommandedSoldierNodeProperties(true, Color.green));
        holdPositionsButton.onClick.AddListener(() => input.SetCommandedSoldierNodeProperties(true, Color.red));

        gameObject.SetActive(false);
    }
    public void TurnOn()
    {
        gameObject.SetActive(true);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }
    /// <summary>
    /// Hides and locks the cursor whatever its state was before TurnOn.
    /// </summary>
    internal void TurnOff()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        gameObject.SetActive(false);
    }

    private IEnumerator LerpTimeScaleTo(float targetTimeScale)
    {
        while (!Time.timeScale.AlmostEquals(targetTimeScale, 0.1f))
        {
            Time.timeScale = Mathf.Lerp(Time.timeScale, targetTimeScale, Time.unscaledDeltaTime);
            yield return 0;
        }
    }
}
