/*
 * Runs the menu-to-game flow and StartApp ads. _Start_Game plays the start animation once; its
 * coroutine hides the menu after 1.5 s and starts the road one second later. _Retry_Game shows the
 * menu again and resets the road. showAd counts its calls and shows an ad on the 3rd, 5th, 7th and
 * later odd calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using StartApp;

public class _Game_Actions : MonoBehaviour
{
    public Animator _anim;
    bool _isloading;
    // Use this for initialization
    int gamesPlayed;
    void Start()
    {
	StartAppWrapper.init ();
	StartAppWrapper.loadAd ();
    }

    public void _Start_Game()
    {
        // _isloading blocks repeated presses until _Retry_Game clears it.
        if (!_isloading)
        {
            _isloading = true;
            _audio_control.instance._Startgame();
            _anim.SetBool("_reset", false);
            _anim.Play("_start_anim", -1, 0);
            StartCoroutine(_unablestarthud());
        }
    }

    IEnumerator _unablestarthud()
    {
        yield return new WaitForSeconds(1.5f);
        _anim.SetBool("_reset", true);
        _anim.transform.parent.gameObject.SetActive(false);
        yield return new WaitForSeconds(1f);
        _road_generator.instance._startgame();
    }

    public void _Retry_Game()
    {
        _isloading = false;
        _anim.transform.parent.gameObject.SetActive(true);
        _road_generator.instance._retrygame();
    }

    public void _Exit_Game()
    {
        Application.Quit();
    }

    public void showAd(){
	   Debug.Log("addsh show = "+gamesPlayed+", show ? "+(gamesPlayed>0 && gamesPlayed %2==0));
	    if(gamesPlayed>0 && gamesPlayed %2==0){
		    StartAppWrapper.showAd();
		    StartAppWrapper.loadAd();
	    }
	    gamesPlayed++;
	}

    void OnGUI(){
        StartApp.StartAppWrapper.showSplash ();
    }
}
