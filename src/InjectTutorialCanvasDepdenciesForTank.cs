/*
 * Hands scene objects to the tank's tutorial zone at Awake: the tutorial canvas and the
 * TankIndicator object. Both must exist in the scene.
 */
using UnityEngine;
using UnityEngine.Events;

public class InjectTutorialCanvasDepdenciesForTank : MonoBehaviour
{
    TutorialUI tutorialCanvas;
    TankIndicator tankIndicator;

    public TutorialZone tankTutorialZone;

    void Awake() {
        tutorialCanvas = FindObjectOfType<TutorialCanvasGetter>().GetTutorialCanvas();
        tankIndicator = FindObjectOfType<TankIndicator>();

        tankTutorialZone.tutorialCanvas = tutorialCanvas;
        tankTutorialZone.indicator = tankIndicator.gameObject;
    }
}
