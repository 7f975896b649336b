using System.Collections.Generic;
using UnityEngine;

public class MainMenuBackgroundSelector : MonoBehaviour
{
    //This script will pick a random background on load
    public List<GameObject> mainMenuBackgrounds = new List<GameObject>();


    void Awake()
    {
        // Random.Range with ints excludes the maximum, so the index runs from 0 to Count - 1. An
        // empty list makes the loop below do nothing.
        int backgroundToPick = Random.Range(0, mainMenuBackgrounds.Count);

        //Activate a random background and deactivate all the others
        for (int i=0; i<mainMenuBackgrounds.Count; i++)
        {
            bool isSelectedBackground = (i == backgroundToPick);
            mainMenuBackgrounds[i].SetActive(isSelectedBackground); //shorthand for: if(i == backgroundToPick) mainMenuBackgrounds[i].SetActive(true) else mainMenuBackgrounds[i].SetActive(false);
        }

    }
}
