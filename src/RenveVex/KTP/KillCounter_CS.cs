using UnityEngine;
using UnityEngine.UI;

namespace RenveVex.KTP
{
    /// <summary>
    /// Shows the mission's kill count on the Text of this object: the enemy tanks destroyed and
    /// the friend tanks lost, each against the number that ends the mission.
    /// </summary>
    public class KillCounter_CS : MonoBehaviour
    {
        [Header("Kill counter settings")]
        [Tooltip("Label of the enemy tanks destroyed.")]
        public string enemyLabel = "Destroyed";
        [Tooltip("Label of the friend tanks lost.")]
        public string friendLabel = "Lost";

        private Text thisText;

        void Awake()
        {
            thisText = GetComponent<Text>();
        }

        /// <summary>
        /// Called by Game_Controller_CS with both counts, so both lines are written whichever side
        /// (isFriend) has changed.
        /// </summary>
        public void Update_KillCounter(bool isFriend, int goal, int enemyKilledCount, int friendKilledCount)
        {
            if (thisText == null)
            {
                thisText = GetComponent<Text>();
                if (thisText == null)
                {
                    return;
                }
            }
            thisText.text = enemyLabel + " " + enemyKilledCount + " / " + goal + "\n"
                + friendLabel + " " + friendKilledCount + " / " + goal;
        }
    }
}
