/*
 * Plays the music from its own AudioSource while PlayerPrefs _Music is 1 and stops it at game
 * over; plays a given sound effect only while _FX is 1.
 */
using UnityEngine;

public class _audio_control : MonoBehaviour {

	static _audio_control _instance;

	public static _audio_control instance {
		get {
			if(!_instance) {
				_instance = FindObjectOfType(typeof(_audio_control)) as _audio_control;
			}
			return _instance;
		}
	}

	public void _Startgame(){
		if(PlayerPrefs.GetInt("_Music")==1){
			GetComponent<AudioSource>().Play();
		}
	}

	public void _Gameover(){
		GetComponent<AudioSource>().Stop();
	}

	public void _play_sound(AudioSource _s){
		if(PlayerPrefs.GetInt("_FX")==1){
			_s.Play();
		}
	}
}
