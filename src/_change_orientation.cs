/*
 * Picks the vertical or horizontal layout at startup, then starts play through the shared
 * _road_generator.instance. Start calls one _change_ method, which switches canvases, sets the
 * camera size and points every HUD text, panel and the _Game_Actions animator on the generator at
 * that layout's objects. Only after this rebinding does Start fill in the best-score texts and
 * call Start_Game.
 */
using UnityEngine;
using UnityEngine.UI;

public class _change_orientation : MonoBehaviour {
	
	/// <summary>
	/// Index 0 goes to _Game_Actions in horizontal mode, index 1 in vertical mode.
	/// </summary>
	[HideInInspector]
	public Animator[] _anim;
	/// <summary>
	/// Index 0 is shown in horizontal mode, index 1 in vertical mode.
	/// </summary>
	[HideInInspector]
	public GameObject[] _canvas;
	/// <summary>
	/// Read by fixed index: 0 distance, 1 score, 2-3 best score, 4-5 best distance, 6-7 game-over
	/// distance and score, so it needs at least 8 entries.
	/// </summary>
	[HideInInspector]
	public Text[] _txt_list_v;
	/// <summary>
	/// Same index layout as _txt_list_v, used in horizontal mode.
	/// </summary>
	[HideInInspector]
	public Text[] _txt_list_h;
	public bool _verticalmode = true;

	/// <summary>
	/// Order: game-over panel, gameplay panel, pause panel.
	/// </summary>
	[HideInInspector]
	public GameObject[] _hud_objs_v = new GameObject[3];
	[HideInInspector]
	public GameObject[] _hud_objs_h = new GameObject[3];
	

	void Start () 
	{
		
		if(_verticalmode)
		{
			_change_vertical();
			// Vertical mode uses camera height 35 with size 21, and horizontal mode uses 25 with
			// size 12.
			Camera.main.transform.position = new Vector3(0f,35f,-10f);
		}
		else
		{
			_change_horizontal();
			Camera.main.transform.position = new Vector3(0f,25f,-10f);
		}

		// This must follow the _change_ call, which points these slots at the chosen layout's
		// texts. GetInt returns 0 for a key that was never saved.
		_road_generator.instance._Best_Score[0].text = PlayerPrefs.GetInt("_best_score").ToString();
		_road_generator.instance._Best_Score[1].text = PlayerPrefs.GetInt("_best_score").ToString();
		_road_generator.instance._Best_Distance[0].text = PlayerPrefs.GetInt("_best_distance").ToString();
		_road_generator.instance._Best_Distance[1].text =PlayerPrefs.GetInt("_best_distance").ToString();
		
		// This is called last, so the generator already holds this layout's references.
		_road_generator.instance.Start_Game(_verticalmode);

	}

	void _change_horizontal()
	{
		_canvas[0].SetActive(true);
		_canvas[1].SetActive(false);
		
		for (int i = 0; i < _hud_objs_h.Length; i++) 
		{
			_hud_objs_h[i].SetActive(false);
		}

		Camera.main.orthographicSize = 12f;
		_canvas[0].SetActive(true);
		_canvas[1].SetActive(false);
		
		_road_generator.instance._HUD_distance = _txt_list_h[0];
		_road_generator.instance._HUD_score = _txt_list_h[1];
		
		_road_generator.instance._Best_Score[0] = _txt_list_h[2];
		_road_generator.instance._Best_Score[1] = _txt_list_h[3];
		
		_road_generator.instance._Best_Distance[0] = _txt_list_h[4];
		_road_generator.instance._Best_Distance[1] = _txt_list_h[5];
		
		_road_generator.instance._HUD_GO_distance = _txt_list_h[6];
		_road_generator.instance._HUD_GO_score = _txt_list_h[7];
		
		_road_generator.instance._HUD_GameOver = _hud_objs_h[0];
		_road_generator.instance._HUD_GamePlay = _hud_objs_h[1];
		_road_generator.instance._HUD_Pause = _hud_objs_h[2];

		_road_generator.instance.gameObject.GetComponent<_Game_Actions>()._anim = _anim[0];
	}
	
	void _change_vertical()
	{
		_canvas[0].SetActive(false);
		_canvas[1].SetActive(true);
		
		for (int i = 0; i < _hud_objs_v.Length; i++) 
		{
			_hud_objs_v[i].SetActive(false);
		}

		Camera.main.orthographicSize = 21f;
		_canvas[0].SetActive(false);
		_canvas[1].SetActive(true);
		
		_road_generator.instance._HUD_distance = _txt_list_v[0];
		_road_generator.instance._HUD_score = _txt_list_v[1];
		
		_road_generator.instance._Best_Score[0] = _txt_list_v[2];
		_road_generator.instance._Best_Score[1] = _txt_list_v[3];
		
		_road_generator.instance._Best_Distance[0] = _txt_list_v[4];
		_road_generator.instance._Best_Distance[1] = _txt_list_v[5];
		
		_road_generator.instance._HUD_GO_distance = _txt_list_v[6];
		_road_generator.instance._HUD_GO_score = _txt_list_v[7];
		
		_road_generator.instance._HUD_GameOver = _hud_objs_v[0];
		_road_generator.instance._HUD_GamePlay = _hud_objs_v[1];
		_road_generator.instance._HUD_Pause = _hud_objs_v[2];
	
		_road_generator.instance.gameObject.GetComponent<_Game_Actions>()._anim = _anim[1];
	}
}
