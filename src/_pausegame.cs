/*
 * Pausing sets Time.timeScale to 0, shows the generator's pause panel and sets the player's
 * _is_mov. Resuming undoes all three.
 */
using UnityEngine;

public class _pausegame : MonoBehaviour {

	public void _pause()
	{
		Time.timeScale = 0;
		GetComponent<_road_generator>()._HUD_Pause.SetActive(true);
		_Player.instance._is_mov = true;
	}
	
	public void _resume()
	{
		Time.timeScale = 1;
		GetComponent<_road_generator>()._HUD_Pause.SetActive(false);
		_Player.instance._is_mov = false;
	}
}
