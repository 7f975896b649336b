/*
 * Holds an inspector-assigned TutorialUI and returns it from GetTutorialCanvas.
 */
using UnityEngine;

public class TutorialCanvasGetter : MonoBehaviour
{
    public TutorialUI tutorialCanvas;

    public TutorialUI GetTutorialCanvas(){
        return tutorialCanvas;
    }
}
