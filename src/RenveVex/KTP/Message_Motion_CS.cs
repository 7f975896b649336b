using UnityEngine;
using UnityEngine.UI;

namespace RenveVex.KTP
{
    /// <summary>
    /// Shows a message on the Text of this object ('largeText' of Game_Controller_CS) in the given
    /// colour for the given time, then hides it. A new message replaces the one shown.
    /// </summary>
    public class Message_Motion_CS : MonoBehaviour
    {
        private Text thisText;
        private float hideTime;

        void Awake()
        {
            thisText = GetComponent<Text>();
            if (thisText)
            {
                thisText.enabled = false;
            }
        }

        public void Show_Message(string message, float displayingTime, Color color)
        {
            if (thisText == null)
            {
                return;
            }
            thisText.text = message;
            thisText.color = color;
            thisText.enabled = true;
            hideTime = Time.time + displayingTime;
        }

        void Update()
        {
            // Game time, so a message waits while the game is paused.
            if (thisText && thisText.enabled && Time.time >= hideTime)
            {
                thisText.enabled = false;
            }
        }
    }
}
