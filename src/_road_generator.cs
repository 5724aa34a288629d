/*
 * Runs an endless vertical scroller. It builds every configured zone's road once from lane-tile
 * and background prefabs. Each fixed step it moves the active rows down by speed, and rows that
 * drop below the screen are stacked back on top. Rows passing a band near the top receive coins
 * and obstacles from pools built at start, and those items go back to the pools when the row is
 * recycled. Scrolled units add up to meters, which raise speed and obstacle spacing; at
 * _meters_to_change a zone picked by _Control_Zones is appended and the player's lanes switch when
 * it arrives. Start_Game must run once before _startgame, _GameOver, _retrygame and _damage_player
 * drive the rounds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;

/// <summary>
/// Needs _Game_Actions and _Control_Zones components on the same GameObject, and _Player and
/// _audio_control instances in the scene.
/// </summary>
public class _road_generator : MonoBehaviour {

	private static _road_generator _instance;

	 public _road_zone[] _game_zones;

	private _Game_Actions GameActions;

	//Zones Config
	private int _n_zone = -1;

	[Header("Game Config")]
	[Range(0.2f, 1)]
	public float speed;
	public int _meters_distance;
	/// <summary>
	/// Least vertical gap between two consecutive obstacles; _update_meters changes it once
	/// distance passes _start_create_enemy_on.
	/// </summary>
	[Range(10, 100)]
	public float _obstacle_distance = 10;
	[Range(10, 100)]
	public int _start_create_enemy_on = 10;

	/// <summary>
	/// Each meter, speed grows by increase_speed_percent/1000 of itself, and the obstacle gap by
	/// increase_obstacles_percent/1000 of itself; a negative percent shrinks the gap.
	/// </summary>
	[Header("Difficulty")]
	[Range(0,100)]
	public float increase_speed_percent = 10;
	[Range(-100,100)]
	public float increase_obstacles_percent = 10;

	/// <summary>
	/// Minimum_Distance is the least vertical gap between the last placed coin and the start of a
	/// new chain.
	/// </summary>
	[Header("Coins/Points")]
	[Range(0,100)]
	public float Minimum_Distance;
	[Range(1,5)]
	public int Maximum_Coins_in_chain=5;
	[Range(1,5)]
	public int Minimum_Coins_in_chain=1;

	public GameObject _Coin_Prefab;

	//HUD
	[Header("HUD")]
	public Text _HUD_distance;
	public Text _HUD_score;
	public Text[] _Best_Score;
	public Text[] _Best_Distance;

	public Text _HUD_GO_distance;
	public Text _HUD_GO_score;
	public GameObject _HUD_GameOver;
	public GameObject _HUD_GamePlay;
	public GameObject _HUD_Pause;

	[Range(1,5)]
	public int attempts=3;

	/// <summary>
	/// One icon per attempt, built in Start_Game and hidden one by one in _damage_player.
	/// </summary>
	private Image[] _attempts;

	private int _distance;
	/// <summary>
	/// Index of the zone whose rows scroll now; _n_zone holds the incoming zone and stays -1 while
	/// no change is pending.
	/// </summary>
	private int _g_zone;

	//Auto-Generate
	[HideInInspector]
	public List<Transform> _scroll_zones;

	/// <summary>
	/// Index in _scroll_zones of the row treated as topmost, onto which the next recycled row is
	/// stacked.
	/// </summary>
	private int _last_object_y=14;

	[HideInInspector]
	public List<_enemy_list> _enemy_list;

	[HideInInspector]
	public _enemies_zone[] _enemy_zone;

	/// <summary>
	/// Leading object of an incoming zone; while it is set and active, FixedUpdate measures its
	/// distance to the player to switch lanes.
	/// </summary>
	private Transform _new_zone_obj; 
	/// <summary>
	/// Slot 2 holds the row the new zone is stacked on, slot 1 the new zone's first object and slot
	/// 0 its second; a non-null slot 0 means that seam is still being held together.
	/// </summary>
	private Transform[] _limit_zone = new Transform[3];

	private bool stopgame;
	private bool _playgame;
	/// <summary>
	/// Counts old-zone rows dropped from scrolling after a zone change; the change completes when
	/// the count reaches 15.
	/// </summary>
	private int _objects_waiting_reset;

	/// <summary>
	/// Player start position, used for lane-switch distances and restored on retry.
	/// </summary>
	private Vector3 _player_position;
	private Transform _last_enemy;

	private Transform _last_coin;
	[HideInInspector]
	public List<Transform> _t_coins;

	/// <summary>
	/// Scrolled units since the last whole meter.
	/// </summary>
	private float _meters_t;
	private int _total_score;

	[HideInInspector]
	public float _resetspeed = 0.2f;
	/// <summary>
	/// Speed and obstacle gap as configured, restored by _retrygame.
	/// </summary>
	private float _reset_obstacle_distance;
	[HideInInspector]
	public int _meters_to_change=-1;

	[HideInInspector]
	public int _attempts_playgame;

	/// <summary>
	/// Looks up the scene instance on first use and caches it.
	/// </summary>
	public static _road_generator instance {
		get {
			if(!_instance) {
				_instance = FindObjectOfType(typeof(_road_generator)) as _road_generator;	
			}	
			return _instance;
		}
	}

	
    void Awake () {
    
        GameActions = GetComponent<_Game_Actions>();
    }

	/// <summary>
	/// _v picks a second layout for the attempt icons; any other value uses the first.
	/// </summary>
	public void Start_Game (bool _v = false) {

		_attempts = new Image[attempts];

		float posx = -690;
		float posy = 345;

		if (_v) {
			posx = -270;
			posy = 700;
		}


		// Icons are laid out left to right, 85 units apart, under the gameplay HUD.
		for(int i = 0; i < attempts; i++){
			GameObject go = new GameObject ();
			go.AddComponent<RectTransform> ();
			go.AddComponent<CanvasRenderer> ();
			go.AddComponent<Image> ();
			go.name = "_Attemp";
			go.transform.parent = _HUD_GamePlay.transform;
			go.transform.localPosition = new Vector3(posx,posy,0);
			go.transform.localScale = new Vector3(.85f,.85f,.85f);
			go.GetComponent<Image>().sprite=Resources.Load<Sprite>("_Player_Sprite");
			_attempts[i]=go.GetComponent<Image>();
			posx+=85;

		}

		if(attempts==1){
			_attempts [0].enabled = false;
		}

		// Defaults are written only once, when no best score has been saved yet.
		if(!PlayerPrefs.HasKey("_best_score")){
				
			PlayerPrefs.SetInt("_best_score",0);
			PlayerPrefs.SetInt("_best_distance",0);
			PlayerPrefs.SetInt("_FX",1);
			PlayerPrefs.SetInt("_Music",1);
		}

		_attempts_playgame = attempts;

		_resetspeed = speed;
		_reset_obstacle_distance = _obstacle_distance;

		// Pools must be built after the zones, because _instantiate_enemies reads each zone's
		// enemy types.
		_enemy_zone = new _enemies_zone [_game_zones.Length];
		_create_all_zones ();
		_instantiate_enemies ();
		_instantiate_coins ();

		// The first zone comes from the _Control_Zones random order, and the player takes its lane
		// x positions.
		int _z = GetComponent <_Control_Zones> () ._zones_random [GetComponent <_Control_Zones>()._next_zone()]._zone_id;
		_add_objects_to_scroll (_z);
		_game_zones [_z]._full_zone.SetActive (true);
		_g_zone = _z;
		_Player.instance._change_positions (_game_zones [_g_zone]._road_p);
		_player_position = _Player.instance.gameObject.transform.position;
		_Player.instance._start_pos ();
	}

	/// <summary>
	/// A pool of 100 inactive coins parked far off-screen; _generate_coins takes from the front and
	/// _reset_coins appends to the back.
	/// </summary>
	void _instantiate_coins(){
		
		GameObject _go_all = new GameObject ();
		_go_all.name = "_Coins_Group";
		_go_all.transform.position = new Vector3 (-5000,-10000,0);

		for (int i = 0; i < 100; i++) {
			GameObject _go=Instantiate(_Coin_Prefab) as GameObject;
			_go.transform.parent = _go_all.transform;
			_go.transform.position= new Vector3 (0,0,0);	
			_t_coins.Add (_go.transform);
			_go.name="_Coin";
			_go.SetActive (false);
		}
	}

	/// <summary>
	/// A prefab listed by several zones gets a single pool of 30 copies. _enemy_zone[z]._enemy_num
	/// maps zone z's type slot to an index in _enemy_list.
	/// </summary>
	void _instantiate_enemies(){

		for (int z = 0; z < _enemy_zone.Length; z++) {
			_enemy_zone [z] = new _enemies_zone (new int[_game_zones [z]._Enemies_Type.Length]);
			for(int i = 0; i < _game_zones[z]._Enemies_Type.Length; i++){

				int _num=_check_enemy(_game_zones[z]._Enemies_Type[i]);

				if(_num==-1){
				
					_enemy_list _e_list = new _enemy_list();
					_e_list._enemy = new List<GameObject>();
					_e_list._prefab =_game_zones[z]._Enemies_Type[i];
			
					GameObject _go_all = new GameObject ();
					_go_all.name = "_Enemy_Group_"+z;
					_go_all.transform.position = new Vector3 (-5000,-10000,0);

					for(int x = 0; x < 30; x++){
						GameObject _go=Instantiate(_game_zones[z]._Enemies_Type[i]) as GameObject;
						_go.transform.parent = _go_all.transform;
						_go.transform.position= new Vector3 (0,0,0);
					
						_e_list._enemy.Add (_go);
						_go.SetActive (false);
					}

					_enemy_list.Add (_e_list);
					_num=_enemy_list.Count-1;

				}
			
				// Example: if zones 0 and 1 both list prefab P, zone 1's slot for P holds the same
				// pool index that zone 0 created.
				_enemy_zone[z]._enemy_num[i]=_num;

			}
		}
	}

	/// <summary>
	/// Returns the highest index whose pool is non-empty and whose prefab is _go, or -1 if there is
	/// none.
	/// </summary>
	int _check_enemy(GameObject _go){
		int _num = -1;

		for (int i = 0; i < _enemy_list.Count; i++) {
			if(_enemy_list[i]._enemy.Count>0 && _enemy_list[i]._prefab==_go){
				_num=i;
			}
		}

		return _num;
	}
		

	/// <summary>
	/// Places at most one chain per call, on a single random lane, only on rows with _stg_dats.
	/// Example: a row at y 85 with height 10 spans 80 to 90. With the last coin at 70 and
	/// Minimum_Distance 5, the start is 75, raised to 80. With coin height 2, five coins land at
	/// 82, 84, 86, 88 and 90.
	/// </summary>
	void _generate_coins(GameObject _go){
		
		if (_go.GetComponent<_stg_dats> ()) {

			bool _do = false;
			int _z = _go.GetComponent<_stg_dats> ()._zone;
			float _y_t = _go.transform.position.y;

			float _y_obj = _go.GetComponent<Renderer>().bounds.size.y/2;

			float _up_boundary = _go.transform.position.y + _y_obj;
			float _down_boundary = _go.transform.position.y - _y_obj;

			// The first coin of a run starts at the row's centre.
			if (_last_coin == null) {
				_do = true;
			} else {

				if (_last_coin.position.y + Minimum_Distance < _y_t) {
					_do = true;
					_y_t = _last_coin.position.y + Minimum_Distance;

					if(_y_t<_down_boundary){
						_y_t=_down_boundary;
					}
				}

			}

			if (_do) {

				// The integer Range excludes its upper bound, hence the + 1, so a chain holds
				// Minimum_Coins_in_chain to Maximum_Coins_in_chain coins.
				int _coins = UnityEngine.Random.Range (Minimum_Coins_in_chain, Maximum_Coins_in_chain + 1);
			
				// One spare coin is kept, since _reset_coins parents returned
				// coins under _t_coins[0].
				if (_t_coins.Count>_coins+1) {

					int _road = UnityEngine.Random.Range (0, _game_zones [_z]._road_p.Length);

					for(int i=0;i<_coins;i++){

						// Coins that would start at or above the row's top edge are skipped, so a
						// chain can come out shorter than drawn.
						if (_y_t < _up_boundary) {
							
							_y_t += _t_coins [0].GetComponent<Renderer> ().bounds.size.y;

							_go.GetComponent<_stg_dats> ()._coins.Add (_t_coins [0].gameObject);

							_t_coins [0].gameObject.SetActive (true);
							_t_coins [0].transform.parent = _go.transform;
							_t_coins [0].transform.position = new Vector3(_game_zones [_z]._road_p [_road],_y_t,-3);

							_last_coin=_t_coins [0].transform;
							_t_coins.RemoveAt (0);
							
						}

					}

				}
				
			}
			
		}
		
	}

	/// <summary>
	/// Places at most one obstacle per call, of a random type listed for the row's zone, at
	/// _obstacle_distance above the last one.
	/// </summary>
	void _generate_enemies(GameObject _go){ 
		
		if (_go.GetComponent<_stg_dats> ()) {

			bool _do = false;

			int _z = _go.GetComponent<_stg_dats> ()._zone;
			int _e = UnityEngine.Random.Range (0, _enemy_zone[_z]._enemy_num.Length);

			int _num = _enemy_zone[_z]._enemy_num [_e];

			float _y = _go.transform.position.y;

			if (_last_enemy == null) {
				_do = true;
			} else {

				// No obstacle is placed until the gap from the last obstacle fits below this row's
				// centre.
				if (_last_enemy.position.y+_obstacle_distance < _y) {

					if(_limit_zone[0]==null){

						_do = true;
						_y = _last_enemy.position.y+_obstacle_distance;

					}else{
						_y = _last_enemy.position.y+_obstacle_distance;
						float _y_limit = _limit_zone [1].transform.position.y;

						// Near a zone seam, an obstacle that would land within two heights of the
						// new zone's first object is pushed up to ten of that object's heights
						// above it.
						if(_y > _y_limit + _limit_zone[1].GetComponent<Renderer> ().bounds.size.y * 2 || _y < _y_limit - _limit_zone[1].GetComponent<Renderer>().bounds.size.y * 2){

							_do = true;

						}else{

							_do = true;
							_y = _y_limit + _limit_zone[1].GetComponent<Renderer>().bounds.size.y*10;

						}

					}
				}

			}

			

			// One copy always stays in the pool, because _reset_enemy reads the pool's first entry
			// to find the group to reparent to.
			if (_do && _enemy_list [_num]._enemy.Count > 1) {

				int _road = UnityEngine.Random.Range (0, _game_zones [_z]._road_p.Length);
				_go.GetComponent<_stg_dats> ()._enemies.Add (_enemy_list [_num]._enemy [0]);
				_enemy_list [_num]._enemy [0].SetActive (true);
				_enemy_list [_num]._enemy [0].transform.parent = _go.transform;
				_enemy_list [_num]._enemy [0].transform.position = new Vector3 (_game_zones [_z]._road_p [_road], _y, -3);
				// The pool index is stored in the name so _reset_enemy can return the object to
				// the right list.
				_enemy_list [_num]._enemy [0].name = _num.ToString ();
				_last_enemy = _enemy_list [_num]._enemy [0].transform;
				_enemy_list [_num]._enemy.RemoveAt (0);

			}
		}

	}

	/// <summary>
	/// Every zone is built up front and hidden; only the zones in play are activated.
	/// </summary>
	void _create_all_zones(){

		for (int i = 0; i < _game_zones.Length; i++) {
			_create_road (i);
			_game_zones [i]._full_zone.SetActive (false);
		}

	}

	/// <summary>
	/// Without _reset_p, the objects are only appended. With it, each object is stacked above the
	/// previous one, starting on row _last_object_y, and the first two are recorded in _limit_zone.
	/// </summary>
	void _add_objects_to_scroll(int _z,bool _reset_p=false){
		int _last_object=_last_object_y;

		for (int i = 0, t = _game_zones [_z]._objects.Count; i < t; i++) {

			if (_reset_p) {

				float _y = _y_position_bounds(_scroll_zones[_last_object].transform,_game_zones[_z]._objects[i].transform);

				_game_zones [_z]._objects [i].transform.position = new Vector3 (_game_zones [_z]._objects [i].transform.position.x, _y, _game_zones [_z]._objects [i].transform.position.z);

				if (i == 0) {
					_limit_zone [2] = _scroll_zones [_last_object];
					_limit_zone [1] = _game_zones [_z]._objects [i].transform;
				} else if (i == 1) {
					_limit_zone [0] = _game_zones [_z]._objects [i].transform;
				}

				// The next object stacks on the one about to be appended at this index.
				_last_object = _scroll_zones.Count;
			}

			_scroll_zones.Add (_game_zones [_z]._objects [i].transform);
			
		}

	}

	/// <summary>
	/// Puts the current zone's end piece at the front of the new zone's list, so it scrolls in
	/// first, and stacks the new zone above the current top row.
	/// </summary>
	void _change_zone(int _z){
		_n_zone = _z;

		if (_game_zones [_g_zone]._end_zone._go != null) {
			_game_zones [_n_zone]._objects.Insert (0, _game_zones [_g_zone]._end_zone._go);
			_game_zones [_g_zone]._end_zone._go.SetActive (true);
			_game_zones [_g_zone]._end_zone._go.SetActive (true);
		}
		
		// The lane-switch marker is the new zone's start piece if it has one, otherwise its first
		// row.
		if (_game_zones [_n_zone]._start_zone._go != null) {

			_game_zones [_n_zone]._start_zone._go.SetActive (true);
			_new_zone_obj = _game_zones [_n_zone]._start_zone._go.transform;
		} else {
			_new_zone_obj = _game_zones [_n_zone]._objects [0].transform;
		}

		_add_objects_to_scroll (_n_zone, true);

		_game_zones [_n_zone]._full_zone.SetActive (true);

		// The new zone's own end piece stays hidden until the zone after it takes it over.
		if (_game_zones [_n_zone]._end_zone._go != null) {
			_game_zones [_n_zone]._end_zone._go.SetActive (false);
		}
	}

	/// <summary>
	/// Builds 15 rows, each parented to its first lane tile, which carries _stg_dats; other tiles
	/// and both backgrounds are its children.
	/// </summary>
	void _create_road(int _zone){
		GameObject _road_go = new GameObject ();
		_road_go.transform.position = new Vector3 (0,0,0);
		_road_go.name = "_Road_Objects_" + _zone;
		_game_zones[_zone]._full_zone=_road_go;

		float _y=0;

		float _x=0;

		// Lane count and tile size come from the first lane pattern's first tile.
		int _files=_game_zones[_zone]._lane[0]._lane_files.Length;
		float [] _px=new float[_files];
		float _py=0;

		Transform _father = null;


		Vector2 _size = new Vector2 (_game_zones [_zone]._lane [0]._lane_files [0].GetComponent<Renderer> ().bounds.size.x, _game_zones [_zone]._lane [0]._lane_files [0].GetComponent<Renderer> ().bounds.size.y);

		int _lane_files = _files-1;

		_y = _size.y;
		// Lanes are centred on x 0. Example: 3 tiles 2 wide give x = -2, 0 and 2, which become the
		// zone's _road_p.
		_x = _size.x*_lane_files;
		_x/=2;
		_x=-_x;

		int _ran_back=-1;
		int _pos_back=-1;

		for(int i=0;i<_px.Length;i++){
			_px[i]=_x;
			_x+=_size.x;
		}

		_game_zones [_zone]._road_p = _px;


		for (int i = 0; i < 15; i++) {

			if (_game_zones [_zone]._start_zone._lane.Length > 0 && i==0) {
				_create_limit_zone (_road_go.transform, _zone);
			}

			// The lane pattern is either random or cycles in order from the first one; backgrounds
			// are chosen the same way further down.
			if (_game_zones [_zone]._random == _random_type.Random) {

				_pos_back = UnityEngine.Random.Range (0, _game_zones [_zone]._lane.Length);

			} else {

				_pos_back++;
				if (_pos_back == _game_zones [_zone]._lane.Length) {
					_pos_back = 0;
				}

			}

			for (int t = 0; t < _game_zones [_zone]._lane [_pos_back]._lane_files.Length; t++) {

				GameObject _go=Instantiate(_game_zones [_zone]._lane [_pos_back]._lane_files[t]) as GameObject;

				_go.transform.position=new Vector3(_px[t],_py,0);

				if(t==0){

					_go.transform.parent = _road_go.transform;
					_father=_go.transform;
					_go.AddComponent<_stg_dats>();
					_go.GetComponent<_stg_dats>()._zone=_zone;

					_game_zones [_zone]._objects.Add (_go);

				}else{
					_go.transform.parent=_father;
				}

			}

			if (_game_zones [_zone]._random_background == _random_type.Random) {

				_ran_back = UnityEngine.Random.Range (0, _game_zones [_zone]._background.Length);

			} else {

				if (_ran_back < _game_zones [_zone]._background.Length-1) {
					_ran_back ++;
				}else {
					_ran_back = 0;
				}

			}

			GameObject _background_left=Instantiate(_game_zones [_zone]._background [_ran_back]._left) as GameObject;
			// Each background sits just outside the outer lane: half a tile plus half its own
			// width beyond the outermost x.
			float _pos_x_left=Mathf.Abs(_px[0])+ _size.x/2+_background_left.GetComponent<Renderer>().bounds.size.x/2;
			_background_left.transform.position=new Vector3(-_pos_x_left,_py,0);
			_background_left.transform.parent = _father;

			GameObject _background_right=Instantiate(_game_zones [_zone]._background [_ran_back]._right) as GameObject;
			float _pos_x_right=Mathf.Abs(_px[0])+ _size.x/2+_background_right.GetComponent<Renderer>().bounds.size.x/2;
			_background_right.transform.position=new Vector3(_pos_x_right,_py,0);
			_background_right.transform.parent = _father;

				
			// Rows are stacked one tile height apart, starting at y 0.
			_py += _y;

			
		}

		if (_game_zones [_zone]._end_zone._lane.Length > 0) {
			_create_limit_zone (_road_go.transform, _zone,false);
		}


	}

	/// <summary>
	/// Builds a start or end piece across lanes at y 0, laid out like a road row. A start piece
	/// goes first in the zone's objects; an end piece starts hidden.
	/// </summary>
	void _create_limit_zone(Transform _road,int _z,bool _start=true){

		float _px=0;
		int _files = 0;

		if (_start) {
			_files = _game_zones [_z]._start_zone._lane.Length;
		} else {
			_files = _game_zones [_z]._end_zone._lane.Length;
		}

		float[] _pxx = new float[_files];
		Transform _father=null;

		Vector2 _size;

		if (_start) {
			_size = new Vector2 (_game_zones [_z]._start_zone._lane [0].GetComponent<Renderer> ().bounds.size.x, _game_zones [_z]._start_zone._lane [0].GetComponent<Renderer> ().bounds.size.y);
		} else {
			_size = new Vector2 (_game_zones [_z]._end_zone._lane [0].GetComponent<Renderer> ().bounds.size.x, _game_zones [_z]._end_zone._lane [0].GetComponent<Renderer> ().bounds.size.y);
		}
	

		int _lane_files = _files-1;

		_px = _size.x*_lane_files;
		_px /= 2;
		_px = -_px;

		for(int i=0;i<_files;i++){
			_pxx[i]=_px;
			_px+=_size.x;
		}

		for (int t = 0; t < _files; t++) {

			GameObject _go = null;
			if (_start) {
				_go=Instantiate(_game_zones [_z]._start_zone._lane[t]) as GameObject;
			}else{
				_go=Instantiate(_game_zones [_z]._end_zone._lane[t]) as GameObject;
			}

			_go.transform.position=new Vector3(_pxx[t],0,0);

			if(t==0){
				if (_start) {
					_go.transform.name = "Start_Zone";
					_game_zones [_z]._start_zone._go = _go;
				} else {
					_go.transform.name = "End_Zone";
					_game_zones [_z]._end_zone._go = _go;
				}

				_go.transform.parent = _road.transform;
				_father=_go.transform;

				if(_start){
					_game_zones [_z]._objects.Insert (0, _go);
				}else{
					_go.SetActive (false);
				}

			}else{
				_go.transform.parent=_father;
			}

		}

		GameObject _background_left = null;
		if (_start) {
			_background_left=Instantiate(_game_zones [_z]._start_zone._Background_Left) as GameObject;
		} else {
			_background_left=Instantiate(_game_zones [_z]._end_zone._Background_Left) as GameObject;
		}
		float _pos_x_left=Mathf.Abs(_pxx[0])+ _size.x/2+_background_left.GetComponent<Renderer>().bounds.size.x/2;
		_background_left.transform.position=new Vector3(-_pos_x_left,0,0);
		_background_left.transform.parent = _father;

		GameObject _background_right=null;
		if (_start) {
			_background_right=Instantiate(_game_zones [_z]._start_zone._Background_Right) as GameObject;
		} else {
			_background_right=Instantiate(_game_zones [_z]._end_zone._Background_Right) as GameObject;
		}
		float _pos_x_right=Mathf.Abs(_pxx[0])+ _size.x/2+_background_right.GetComponent<Renderer>().bounds.size.x/2;
		_background_right.transform.position=new Vector3(_pos_x_right,0,0);
		_background_right.transform.parent = _father;

	}

	/// <summary>
	/// Called for rows that dropped off screen. It returns the row's coins and enemies to the
	/// pools, then drops, hides or recycles the row.
	/// </summary>
	void _reset_position (int _t) {
		
		if (_scroll_zones [_t].GetComponent<_stg_dats> ()) {
			_reset_enemy (_scroll_zones [_t].GetComponent<_stg_dats> ());
			_reset_coins (_scroll_zones [_t].GetComponent<_stg_dats> ());
		}

		// While a zone change is pending, the first 15 off-screen rows are taken out of scrolling.
		// The next one completes the change: the old zone is hidden, the new one becomes current,
		// and stacking restarts at index 14.
		if (_n_zone != -1) {

			if(_objects_waiting_reset<15){
				_objects_waiting_reset++;
				_scroll_zones.RemoveAt (_t);
			}else{

				_game_zones [_g_zone]._full_zone.SetActive (false);
				
				_g_zone = _n_zone;
				_n_zone = -1;
				_objects_waiting_reset = 0;
				_limit_zone [0] = null;
				
				_last_object_y = 14;

			}
		} else if (_scroll_zones [_t].name == "Start_Zone") {

			// The start piece is used once and then removed from scrolling.
			_scroll_zones.RemoveAt (_t);
			_game_zones [_g_zone]._start_zone._go.SetActive (false);
			_last_object_y = 14;

		} else if (_scroll_zones [_t].name == "End_Zone") {

			_remove_end_file (_scroll_zones [_t].gameObject, _g_zone);
			_scroll_zones.RemoveAt (_t);

		}else{
			// A recycled row is placed one of its own heights above the topmost row and becomes
			// the new top.
			_scroll_zones [_t].position = new Vector3 (_scroll_zones [_t].position.x, _scroll_zones [_last_object_y].position.y + _scroll_zones [_t].GetComponent<Renderer>().bounds.size.y, _scroll_zones [_t].position.z);

			// The position is set again after 0.1 s, since the top row keeps moving in the
			// meantime.
			StartCoroutine(_check_position(_t,_last_object_y));

			_last_object_y = _t;

		}

	}

	/// <summary>
	/// Each enemy goes back to the pool named by its object name, parked off-screen and inactive.
	/// </summary>
	void _reset_enemy(_stg_dats _stg){
		for(int i=0;i<_stg._enemies.Count;i++){

			int _e=int.Parse(_stg._enemies [i].name);

			_stg._enemies [i].transform.parent = _enemy_list [_e]._enemy [0].transform.parent;

			_enemy_list [_e]._enemy.Add (_stg._enemies [i]);
			_stg._enemies [i].transform.position = new Vector3 (-5000,-10000,0);
			_stg._enemies[i].SetActive(false);

		}

		_stg._enemies.Clear ();
		
	}

	void _reset_coins(_stg_dats _stg){
		for(int i=0;i<_stg._coins.Count;i++){

				// Collider and renderer are switched back on, in case they were turned off while
				// the coin was in play.
				_stg._coins [i].GetComponent<BoxCollider2D> ().enabled = true;
				_stg._coins [i].GetComponent<Renderer> ().enabled = true;

				_stg._coins [i].transform.parent = _t_coins [0].transform.parent;

				_stg._coins [i].transform.position = new Vector3 (-5000,-10000,0);
				_t_coins.Add (_stg._coins [i].transform);
				_stg._coins[i].SetActive(false);
		}

		_stg._coins.Clear ();

	}

	IEnumerator _check_position(int _t,int _last){

		yield return new WaitForSeconds(.1f);

		_scroll_zones [_t].position = new Vector3 (_scroll_zones [_t].position.x, _scroll_zones [_last].position.y + _scroll_zones[_t].GetComponent<Renderer>().bounds.size.y, _scroll_zones [_t].position.z);
	}

	public void _update_score(){

		_total_score ++;
		_HUD_score.text = _total_score.ToString ();
	}

	/// <summary>
	/// Adds speed each fixed step and counts one meter per 20 units. Example: speed 0.5 with 10
	/// percent gives 0.5/100*10/10 = 0.005, so the next speed is 0.505.
	/// </summary>
	void _update_meters(){

		_meters_t = _meters_t + speed;

		if (_meters_t >= 20) {

			_meters_t = 0;
			_meters_distance++;
			_HUD_distance.text = _meters_distance.ToString();

			// Growth stops once speed reaches 1; the last step can take it slightly past 1.
			if (speed < 1) {

				float _spi = speed / 100;
				_spi = (_spi * increase_speed_percent) / 10;
				speed = speed + _spi;

			}

			float _r_obs_distance = _obstacle_distance / 100;
			_r_obs_distance = (_r_obs_distance * increase_obstacles_percent) / 10;

			if(_start_create_enemy_on<_meters_distance){
				// The gap changes only while it is above 10 (shrinking) or below 100 (growing);
				// one step can cross those bounds.
				if (increase_obstacles_percent < 0 && _obstacle_distance > 10) {
					_obstacle_distance = _obstacle_distance - Mathf.Abs(_r_obs_distance);
				} else if (increase_obstacles_percent > 0 && _obstacle_distance < 100) {
					_obstacle_distance = _obstacle_distance + _r_obs_distance;
				}
			}

		}

		// Checked on every step, not only when the meter count changes.
		if (_meters_distance == _meters_to_change) {
			int _z = GetComponent <_Control_Zones> () ._zones_random [GetComponent <_Control_Zones>()._next_zone()]._zone_id;
			_change_zone (_z);

		}


	}

	/// <summary>
	/// Rows scroll whenever the game is not stopped, even before _startgame. Metering, seam
	/// tracking and spawning run only during play.
	/// </summary>
	void FixedUpdate(){

		if (!stopgame) {

			if (_playgame) {
				_update_meters ();
			}

			for (int i = 0; i < _scroll_zones.Count; i++) {
				Vector3 _pos = _scroll_zones [i].transform.position;
				_pos.y -= speed;
				_scroll_zones [i].transform.position = _pos;

				if (_playgame) {
					if (_limit_zone [0] != null) {
						_check_limit_zone ();
					}

					// Spawning happens only for rows whose y falls in the band above 80 and up to
					// 90.
					if (_scroll_zones [i].position.y <= 90f) {

						if (_scroll_zones [i].position.y > 80f) {

							_generate_coins (_scroll_zones [i].gameObject);
							if(_start_create_enemy_on<_meters_distance){
								_generate_enemies (_scroll_zones [i].gameObject);
							}

						}
					}
				}

				// Rows below y -30 are handed to _reset_position.
				if (_scroll_zones [i].position.y < -30f) {
					_reset_position (i);
				}

			}

			if (_playgame && _new_zone_obj != null && _new_zone_obj.gameObject.activeSelf) {

				float _dist_to_player = _new_zone_obj.position.y - _player_position.y;

				// Within 10 units above the player, lanes switch early if the new zone's first
				// object lies further right than the current one's. At 3 units past the player
				// they always switch and the marker is cleared.
				if (_dist_to_player < 10) {

					if (_game_zones [_g_zone]._objects [0].transform.position.x < _game_zones [_n_zone]._objects [0].transform.position.x) {

						_Player.instance._change_positions (_game_zones [_n_zone]._road_p);
						_Player.instance._change_lane (false);
							
						if (_Player.instance._auto_change_lane == true) {
							_remove_NZO ();
						}

					}

					if (_dist_to_player < -3) {

						_Player.instance._change_positions (_game_zones [_n_zone]._road_p);
						_Player.instance._change_lane (true);
						_remove_NZO ();

					}

				}

			}
		}
		
	}

	public void _remove_NZO(){
		_new_zone_obj=null;
	}

	/// <summary>
	/// Keeps the new zone's first object snapped above the row it was stacked on while both scroll.
	/// </summary>
	void _check_limit_zone(){

		Vector3 _pos = _limit_zone [1].transform.position;
		_pos.y = _y_position_bounds (_limit_zone [1], _limit_zone [2], true);
		_limit_zone [1].transform.position = _pos;

	}

	/// <summary>
	/// Returns a y one centre-to-centre distance above the first transform, or the second when
	/// _y_second is set. Example: heights 4 and 2 give half-difference 1, so 4 - 1 = 3. Heights 2
	/// and 4 give 2 + 1 = 3. Both branches yield (h1 + h2) / 2.
	/// </summary>
	float _y_position_bounds (Transform _go_1,Transform _go_2,bool _y_second=false) {

		float[] _sizey = { _go_1.GetComponent<Renderer> ().bounds.size.y,_go_2.GetComponent<Renderer> ().bounds.size.y};
		float _med_size = Mathf.Abs (_sizey [0] - _sizey [1]) / 2;
		float _y = _go_1.position.y;

		if (_y_second) {
			_y = _go_2.position.y;
		}

		if (_sizey [0] > _sizey [1]) {

			_y += _sizey [0] -_med_size;

		} else {
			
			_y += _sizey [0] + _med_size;

		}

		return _y;
	}

	void _remove_end_file(GameObject _go,int _zone) {
		_game_zones [_zone]._objects.Remove (_go);
	}

	/// <summary>
	/// Stops scrolling and player movement, shows the round's results, and saves new bests. Each
	/// best label array needs at least two entries.
	/// </summary>
	public void _GameOver(){

		_Player.instance._is_mov = true;
		_stopgame ();
        _audio_control.instance._Gameover();

		_HUD_GO_distance.text = _meters_distance.ToString();
		_HUD_GO_score.text = _total_score.ToString();

        GameActions.showAd();

        if (_meters_distance > PlayerPrefs.GetInt ("_best_distance")) {

            PlayerPrefs.SetInt ("_best_distance", _meters_distance);
            _Best_Distance[0].text = PlayerPrefs.GetInt ("_best_distance").ToString ();
            _Best_Distance[1].text = PlayerPrefs.GetInt ("_best_distance").ToString ();

        }

		if (_total_score > PlayerPrefs.GetInt ("_best_score")) {

			PlayerPrefs.SetInt ("_best_score", _total_score);
            _Best_Score[0].text = PlayerPrefs.GetInt ("_best_score").ToString();
            _Best_Score[1].text = PlayerPrefs.GetInt ("_best_score").ToString();

        }

		_HUD_GamePlay.SetActive (false);
		_HUD_GameOver.SetActive (true);

	
	}

	void _stopgame(){
		stopgame = true;
	}

	/// <summary>
	/// Resets counters and HUD and lets meters and spawning begin.
	/// </summary>
	public void _startgame(){
		_meters_distance = 0;
		_total_score = 0;
		_HUD_score.text = "0";
		_HUD_distance.text = "0";
		_meters_distance = 0;
		_HUD_GamePlay.SetActive(true);
		_playgame = true;

		_Player.instance._is_mov = false;

	}

	/// <summary>
	/// Moves every scrolling row to y 0 and returns its coins and enemies to the pools.
	/// </summary>
	void _reset_all_on_retry(){

		for (int i = 0; i < _scroll_zones.Count; i++) {
			_scroll_zones [i].transform.position = new Vector3 (_scroll_zones [i].transform.position.x, 0, _scroll_zones [i].transform.position.z);

			if (_scroll_zones [i].GetComponent<_stg_dats> ()) {
				_reset_enemy (_scroll_zones [i].GetComponent<_stg_dats> ());
				_reset_coins(_scroll_zones [i].GetComponent<_stg_dats> ());
			}	

		}

	}

	/// <summary>
	/// With _last_object_y set to 0 beforehand, each call stacks a row onto the row handled just
	/// before it.
	/// </summary>
	void _reset_start_position(){
		for (int i = 0; i < _scroll_zones.Count; i++) {
			_reset_position (i);
		}
	}

	/// <summary>
	/// Resets speed, gap, zone state and lives, then rebuilds the scroll list from a newly drawn
	/// zone. Play stays paused until _startgame.
	/// </summary>
	public void _retrygame(){
		_Player.instance._is_mov=true;
		_Player.instance._retryplayer ();
		GetComponent <_Control_Zones> ()._next_load = 0;
		int _z = GetComponent <_Control_Zones> () ._zones_random [GetComponent <_Control_Zones>()._next_zone()]._zone_id;
		_Player.instance.gameObject.transform.position = _player_position;
		speed = _resetspeed;
		_obstacle_distance = _reset_obstacle_distance;
		_playgame = false;
		stopgame = false;
		_last_object_y = 0;
		_g_zone = _z;
		_n_zone = -1;
		// A change still under way when the game was lost is dropped, as a completed one clears it.
		_remove_NZO ();
		_objects_waiting_reset = 0;
		_limit_zone [0] = null;
		_attempts_playgame = attempts;

		for (int i = 0; i < _attempts.Length; i++) {
			_attempts[i].gameObject.SetActive(true);	
		}

		Time.timeScale = 1;
	
		_HUD_GamePlay.SetActive (false);
		_HUD_GameOver.SetActive (false);		
		_HUD_Pause.SetActive (false);

		// Pooled items must be returned before the scroll list is cleared, or rows still holding
		// them would keep them.
		_reset_all_on_retry ();

		for (int i = 0; i < _game_zones.Length; i++) {
			_game_zones [i]._full_zone.SetActive (false);
		}

		_scroll_zones.Clear ();
		_add_objects_to_scroll (_z);

		_Player.instance._change_positions (_game_zones [_z]._road_p);
		_player_position = _Player.instance.gameObject.transform.position;
		_Player.instance._start_pos ();
		_reset_start_position ();
		_game_zones [_z]._full_zone.SetActive (true);

	}

	/// <summary>
	/// Hides the icon at the new remaining count. Example: with 3 attempts, successive hits hide
	/// icons 2, 1 and then 0, and the last hit ends the game.
	/// </summary>
	public void _damage_player(){

		_attempts_playgame--;

		if (_attempts_playgame > 0) {

			_attempts [_attempts_playgame].gameObject.SetActive (false);
		

		} else {

			_attempts [0].gameObject.SetActive (false);
			_GameOver ();
		}
	}

}
