using UnityEngine;

public class FirstScene : MonoBehaviour {

	private float timeCounter;
	private float timeLoading = 2;
	// Update is called once per frame
	void Update () {
		timeCounter += Time.deltaTime;
		// Splash scene: opens MainMenu once timeLoading (2) seconds of scaled time have passed.
		if (timeCounter >= timeLoading) {
			Application.LoadLevel("MainMenu");
		}
	}
}
