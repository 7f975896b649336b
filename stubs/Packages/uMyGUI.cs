// Stand-in for LapinerTools uMyGUI's popup manager. Its popups browse and upload to an online
// workshop service, which is not rebuilt here: showing a popup only logs its name.
using UnityEngine;

namespace LapinerTools.uMyGUI
{
    public class uMyGUI_PopupManager
    {
        static readonly uMyGUI_PopupManager instance = new uMyGUI_PopupManager();

        public static uMyGUI_PopupManager Instance
        {
            get { return instance; }
        }

        public void ShowPopup(string popupName)
        {
            Debug.Log("uMyGUI popup shown: " + popupName);
        }
    }
}
