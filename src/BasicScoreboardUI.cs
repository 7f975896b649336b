/*
 * Fills three parallel text columns (names, kills, deaths) from the game mode's scoreboard data
 * and shows the panel, which is hidden again on Awake. The game mode regenerates its data before
 * the container is read, and each row is matched across the three lists by index.
 */
using UnityEngine;
using TMPro;
using Invector.vCharacterController;
using Invector.CharacterController;

public class BasicScoreboardUI : MonoBehaviour
{
    public GameObject scoreboardPanel;
    public TextMeshProUGUI scoreboardNamesText;
    public TextMeshProUGUI scoreboardKillsText;
    public TextMeshProUGUI scoreboardDeathsText;

    private void Awake()
    {
       DisableScoreboard();
    }

    internal void EnableAndGenerateScoreboard(BasicPlayerUI basicPlayerUI)
    {
        // Cleared first because the loop appends; without this, each call would stack a new list
        // under the old one.
        scoreboardNamesText.text = string.Empty;
        scoreboardKillsText.text = string.Empty;
        scoreboardDeathsText.text = string.Empty;

        basicPlayerUI.gamemode.GenerateScoreBoard();

        ScoreBoardPrimitiveContainer container = basicPlayerUI.gamemode.GetScoreBoardPrimitiveContainer();

        // Rows are matched by index, so kills and deaths need at least as many entries as names; a
        // null name skips its whole row, keeping the columns aligned.
        for (int i = 0; i < container.names.Count; i++)
        {
            if (container.names[i] == null) continue;

            scoreboardNamesText.text += container.names[i];
            scoreboardNamesText.text += "\n";

            scoreboardKillsText.text += container.kills[i];
            scoreboardKillsText.text += "\n";

            scoreboardDeathsText.text += container.deaths[i];
            scoreboardDeathsText.text += "\n";
        }
        scoreboardPanel.SetActive(true);
        // The parent is activated too, since an inactive parent keeps the panel hidden.
        scoreboardPanel.transform.parent.gameObject.SetActive(true);
    }

    internal void DisableScoreboard()
    {
        scoreboardPanel.SetActive(false);
    }
}
