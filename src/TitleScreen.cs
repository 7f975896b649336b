/*
 * Runs the title screen: it hides the cursor and starts the fade-in, then after 5 seconds fades
 * out and loads the main menu scene. A key press skips straight to the fade-out and load. The
 * scene load waits until the overlay's alpha is exactly 1, which the animator must reach, and the
 * cursor is shown again just before loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class TitleScreen : MonoBehaviour {

	public SceneField mainMenu;

	[Header("Overlay Fade")]
	public Image fadeOverlay;
	public Animator fadeAnimator;

	public void Awake(){

		Cursor.visible = false;
		StartCoroutine(FadeIn());

		StartCoroutine(LoadMenuInSeconds(5));
	}

	public void Update(){

		if (Input.anyKeyDown)
		{
			// A key press stops the timer and any load already started, so only one load runs.
			StopAllCoroutines();
			StartCoroutine(LoadMainMenu());
		}

	} 

	private void SkipToMenu() {
		Cursor.visible = true;
		SceneManager.LoadScene(mainMenu.SceneName); 
	}

	private IEnumerator FadeIn() {

		fadeOverlay.gameObject.SetActive(true);
		fadeAnimator.SetBool("FadeIn", true);

		yield return new WaitUntil(() => fadeOverlay.color.a == 1);
	}

	private IEnumerator LoadMenuInSeconds(float seconds) {
		yield return new WaitForSeconds(seconds);

		StartCoroutine(LoadMainMenu());
	}

	private IEnumerator LoadMainMenu() {

		fadeOverlay.gameObject.SetActive(true);
		fadeAnimator.SetBool("FadeOut", true);

		yield return new WaitUntil(() => fadeOverlay.color.a == 1);


		Cursor.visible = true;
		

		SceneManager.LoadScene(mainMenu.SceneName); 
	}


}
