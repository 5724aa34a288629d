/*
 * Loads a StartApp ad at start, and on the Escape key quits the app unless the wrapper reports
 * that it showed an exit ad.
 */
using UnityEngine;

public class StartAppBackPlugin : MonoBehaviour {

	
	// Use this for initialization.
	void Start () {
		StartApp.StartAppWrapper.loadAd();
	}
	
	// Update is called once per frame.
	void Update () {
		if(Input.GetKeyUp (KeyCode.Escape)) {//If Android back button was pressed and popped up the StartApp's exit ad.
			if(!StartApp.StartAppWrapper.onBackPressed(gameObject.name))//if an exit ad wasn't shown, quit the application.
				exit ();
		}
	}
	
	private void exit() {
		Application.Quit();
	}
}
