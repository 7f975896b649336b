using Invector.CharacterController;
using UnityEngine;
using UnityEngine.UI;

//This is used to store the bot stats for match display
public class BasicBotStats : MonoBehaviour {

    //these can be set in inspector for external scripts and managers
    public string displayName;
    public int deaths;
    public int kills;

    private vThirdPersonController cc;
    public GameModeStrategy gameMode;

    public void Awake()
    {
        cc = gameObject.GetComponent<vThirdPersonController>();
    }
    /// <summary>
    /// Called once per death. It counts the death, reports it to the game mode for the bot's team,
    /// then adjusts the killer's kill count.
    /// </summary>
    public void UpdateBotStats()
    {
        deaths++;

        //get damage source when you die
        vThirdPersonController source = gameObject.GetComponent<vThirdPersonController>().damageSource;
        // With no damage source, or a source without BasicBotStats, only the death is counted.
        if (source != null)
        {
            //increment kills as well if grabbed
            BasicBotStats sourceStats = source.gameObject.GetComponent<BasicBotStats>();
            if (sourceStats != null)
            {
                if (source.Team != cc.Team)
                {
                    sourceStats.kills++;
                }
                //unless you killed yourself or a teammate
                if (source.Team == cc.Team)
                {
                    sourceStats.kills--;
                }
            }
        }
        // Teams other than 0 and 1 still count the death but are not reported to the game mode.
        if (cc.Team == 0)
        {
            gameMode.Team0BotKilled(cc.gameObject);
        }
        if (cc.Team == 1)
        {
            gameMode.Team1BotKilled(cc.gameObject);
        }
    }

    //data transfer between new player and old player object, as opposed to deep copy
    internal static void CopyStatsValue(BasicBotStats copyTo, BasicBotStats copyFrom)
    {
        copyTo.deaths = copyFrom.deaths;
        copyTo.kills = copyFrom.kills;
        copyTo.displayName = copyFrom.displayName;
        copyTo.gameMode = copyFrom.gameMode;
    }

}
