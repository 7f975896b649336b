using System.Collections;
using UnityEngine;

namespace RenveVex.KTP
{
    /// <summary>
    /// The tank list, on its own Canvas: one row per Spawner_CS with the hit points of its tank,
    /// the kills its tanks scored and how often its tank was destroyed. Game_Controller_CS shows it
    /// for a while at the start and at the end of the mission (Display_Timer).
    /// </summary>
    public class Tank_List_CS : MonoBehaviour
    {
        [Header("Tank list settings")]
        [Tooltip("One row per spawner: the spawner and the texts of its row.")]
        [SerializeField]
        internal tankListProp[] tankList = new tankListProp[0];

        private Canvas thisCanvas;
        private int displayCount;

        void Awake()
        {
            thisCanvas = GetComponent<Canvas>();
            if (thisCanvas)
            {
                thisCanvas.enabled = false;
            }
        }

        void Start()
        {
            // Each spawner writes the hit points of its tank into its row.
            for (int i = 0; i < tankList.Length; i++)
            {
                if (tankList[i] != null && tankList[i].spawnerScript)
                {
                    tankList[i].spawnerScript.hpText = tankList[i].hpText;
                }
            }
        }

        void Update()
        {
            if (thisCanvas == null || thisCanvas.enabled)
            {
                Update_Texts();
            }
        }

        void Update_Texts()
        {
            for (int i = 0; i < tankList.Length; i++)
            {
                tankListProp row = tankList[i];
                if (row == null || row.spawnerScript == null)
                {
                    continue;
                }
                if (row.killsText)
                {
                    row.killsText.text = row.spawnerScript.scoreKills.ToString();
                }
                if (row.killedText)
                {
                    row.killedText.text = row.spawnerScript.scoreKilled.ToString();
                }
            }
        }

        IEnumerator Display_Timer(float seconds)
        { // Called from 'Game_Controller'.
            // A later call keeps the list up for its own time.
            displayCount += 1;
            int thisDisplay = displayCount;
            if (thisCanvas)
            {
                thisCanvas.enabled = true;
            }
            Update_Texts();
            yield return new WaitForSeconds(seconds);
            if (thisCanvas && thisDisplay == displayCount)
            {
                thisCanvas.enabled = false;
            }
        }
    }
}
