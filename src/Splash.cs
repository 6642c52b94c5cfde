/*
 * Restricts the splash screen to landscape rotation and loads the GameFlow scene in the
 * background. Scene activation is held back until delay seconds have passed since Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System;
using System.Collections;

public class Splash : MonoBehaviour {

	public float delay;

	DateTime startTime;

	// Use this for initialization
	void Start () {
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;

		StartCoroutine(GameFlow());
		// The coroutine first waits for the end of the frame, so startTime is set before the
		// loading loop reads it.
		startTime = DateTime.Now;
		Debug.Log ("[Profiling] Splash Start");
	}

	IEnumerator GameFlow()
	{
        yield return new WaitForEndOfFrame();
		AsyncOperation asyncOp = SceneManager.LoadSceneAsync("GameFlow");
		while (!asyncOp.isDone)
		{
			// Activation stays off until the delay has elapsed, and isDone does not become true
			// while activation is held.
			asyncOp.allowSceneActivation = (DateTime.Now - startTime).TotalSeconds >= delay;
            Debug.Log("Loading " + (asyncOp.progress * 100) + "%");
            yield return null;
		}
	}

}
