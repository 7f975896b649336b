/*
 * On Start, copies the inspector value timeScale into Unity's global Time.timeScale.
 */
using UnityEngine;

public class SetTimeScaleAtStart : MonoBehaviour
{
	public float timeScale = 1f;
    void Start()
    {
		Time.timeScale = timeScale;
    }
}
