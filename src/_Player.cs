/*
 * Moves the player sprite between lane x positions, reads key or tap input, and reports hits and
 * coins to _road_generator. Update turns input into a direction and starts a _move_player
 * coroutine, which changes the lane index and slides the sprite there. _is_mov blocks new moves
 * while a move runs, and stays set once _attempts_playgame reaches 0. UI toggles and a slider set
 * invincibility, automatic lane changes, touch controls and road speed. Damage sprites are picked
 * by the number of attempts left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class _Player : MonoBehaviour
{
    static _Player _instance;
    public _controls _ctrls;
    public bool _player_move_no_transition;
    public Sprite[] _sprites_damage;
    public bool _inmortal;

    [HideInInspector]
    public float[] _positions_player;
    /// <summary>
    /// Index into _positions_player of the lane the player is in or moving to.
    /// </summary>
    int _player_lane = 1;

    /// <summary>
    /// Starts true, so no move starts until it is cleared; _move_player clears it after a move only
    /// while attempts remain.
    /// </summary>
    [HideInInspector]
    public bool _is_mov = true;
    public int _start_player_on_lane = 1;
    public bool _auto_change_lane = true;
    Rect _pause_zone = new Rect();

    /// <summary>
    /// Finds the scene's _Player the first time it is read and keeps it for later reads.
    /// </summary>
    public static _Player instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(_Player)) as _Player;
            }
            return _instance;
        }
    }

    public void _inmortal_change(Toggle _v)
    {
        if (_v.isOn)
        {
            _inmortal = true;
        }
        else
        {
            _inmortal = false;
        }
    }

    public void _auto_change_demo(Toggle _v)
    {
        if (_v.isOn)
        {
            _auto_change_lane = true;
        }
        else
        {
            _auto_change_lane = false;
        }
    }

    /// <summary>
    /// Slider values 1, 2 and 3 give speeds 0.2, 0.35 and 0.6, and any other value keeps 0.2; both
    /// the reset speed and the current speed are set.
    /// </summary>
    public void _update_speed(Slider _v)
    {
        float _r = 0.2f;
        switch ((int)_v.value)
        {
            case 1:
                _r = 0.2f;
                break;
            case 2:
                _r = 0.35f;
                break;
            case 3:
                _r = 0.6f;
                break;
        }
        _road_generator.instance._resetspeed = _r;
        _road_generator.instance.speed = _r;
    }

    public void _change_controls(Toggle _v)
    {
        if (_v.isOn)
        {
            _ctrls._touch_screen_control = true;
        }
        else
        {
            _ctrls._touch_screen_control = false;
        }
    }

    void Awake()
    {
        _player_lane = _start_player_on_lane;
        // A strip at the bottom right in screen coordinates, with x from width/1.2 and y in the
        // lowest sixth, e.g. x 1000 or more and y 0 to 100 on a 1200x600 screen; taps there don't
        // change lanes.
        _pause_zone = new Rect(Screen.width / 1.2f, 0, Screen.width, Screen.height / 6);
    }

    public void _start_pos()
    {
        // Pulls the start lane into range, e.g. 3 lanes and a start of 5 give lane 2.
        if (_positions_player.Length <= _start_player_on_lane)
        {
            _start_player_on_lane = _positions_player.Length - 1;
            _player_lane = _start_player_on_lane;
        }
        transform.position = new Vector3(_positions_player[_start_player_on_lane], transform.position.y, transform.position.z);
    }

    void Update()
    {
        int _v = _player_control();
        // Input is ignored while a move is running.
        if (_v != 0 && !_is_mov)
        {
            StartCoroutine(_move_player(_v));
        }
    }

    public void _change_positions(float[] _v)
    {
        _positions_player = _v;
    }

    int _player_control()
    {
        int _i = 0;
        if (!_ctrls._touch_screen_control)
        {
            if (Input.GetKeyDown(_ctrls._left_key))
            {
                _i = -1;
            }
            else if (Input.GetKeyDown(_ctrls._right_key))
            {
                _i = 1;
            }
            else
            {
                _i = 0;
            }
        }
        else
        {
            // A click outside the excluded strip moves left on the left half of the screen and
            // right on the other half.
            if (Input.GetMouseButtonDown(0) && !_pause_zone.Contains(Input.mousePosition))
            {
                if (Input.mousePosition.x < Screen.width/2)
                {
                    _i = -1;
                }
                else
                {
                    _i = 1;
                }
            }
            else
            {
                _i = 0;
            }
        }
        return _i;
    }

    IEnumerator _move_player(int _d, bool _force = false)
    {
        // Higher speed gives a shorter slide: speed 0.2 takes 0.3 s and 0.35 takes 0.15 s, while
        // 0.6 gives a negative time that is raised to 0.1 s.
        float _player_animation_time = 0.5f - _road_generator.instance.speed;
        if (_player_animation_time < 0)
        {
            _player_animation_time = 0.1f;
        }

        Vector3 _p = transform.position;
        float elapsedTime = 0;
        if (!_is_mov)
        {
            _is_mov = true;
            if (_d == 1)
            {
                // With _force set, a move right keeps the lane index, so the sprite just slides
                // back to its current lane's x.
                if (!_force)
                {
                    if (_player_lane < _positions_player.Length - 1)
                    {
                        _player_lane = _player_lane + 1;
                    }
                }
            }
            else if (_d == -1)
            {
                if (_player_lane > 0)
                {
                    _player_lane = _player_lane - 1;
                }
            }

            if (!_player_move_no_transition)
            {
                while (elapsedTime < _player_animation_time)
                {
                    // Blends from the start point toward the target over the animation time; the
                    // exact x is then set because the last step stops short of 1.
                    transform.position = Vector3.Lerp(_p, new Vector3(_positions_player[_player_lane], transform.position.y, transform.position.z), (elapsedTime / _player_animation_time));
                    elapsedTime += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
                transform.position = new Vector3(_positions_player[_player_lane], transform.position.y, transform.position.z);
            }
            else
            {
                transform.position = new Vector3(_positions_player[_player_lane], transform.position.y, transform.position.z);
            }
            // Once no attempts remain, _is_mov stays true and all later moves are blocked.
            if (_road_generator.instance._attempts_playgame > 0)
            {
                _is_mov = false;
            }
        }
    }

    public void _change_lane(bool _auto = false)
    {
        // Runs only when automatic lane change is on or _auto is passed and no move is running;
        // the direction comes from _next_lane.
        if (_auto_change_lane || _auto)
        {
            if (!_is_mov)
            {
                StartCoroutine(_move_player(_next_lane(), true));
            }
        }
    }

    int _next_lane()
    {
        float _dif = 100000;
        int _step = 0;
        float _to = 100000;
        for (int _p = 0; _p < _positions_player.Length; _p++)
        {
            // _to keeps its sign, so the smallest value belongs to the lane with the largest x,
            // and the step points toward it: lanes -2, 0 and 2 with x at 0 give +1, and standing
            // exactly on that lane also gives +1.
            _to = transform.position.x - _positions_player[_p];
            if (_to < _dif)
            {
                _dif = _to;
                if (transform.position.x > _positions_player[_p])
                {
                    _step = -1;
                }
                else
                {
                    _step = 1;
                }
            }
        }
        return _step;
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // Enemy goes through _damage and tells the obstacle; Enemy_Wall ends the game even when
        // _inmortal is set; Coin adds score and hides and disables the coin so it counts only
        // once.
        if (coll.gameObject.tag == "Enemy")
        {
            _damage();
            coll.GetComponent<_obstacle_collider>()._damage_me();
        }
        else if (coll.gameObject.tag == "Enemy_Wall")
        {
            _damage_full();
        }
        else if (coll.gameObject.tag == "Coin")
        {
            _add_coin();
            coll.GetComponent<Renderer>().enabled = false;
            coll.enabled = false;
            _audio_control.instance._play_sound(coll.GetComponent<AudioSource>());
        }
    }

    public void _damage()
    {
        // The sound plays even when invincible; otherwise the road takes a hit and the sprite
        // follows the attempts left, e.g. 1 left shows _sprites_damage[1].
        _audio_control.instance._play_sound(GetComponent<AudioSource>());
        if (!_inmortal)
        {
            _road_generator.instance._damage_player();
            _change_sprite(_road_generator.instance._attempts_playgame);
        }
    }

    public void _damage_full()
    {
        _change_sprite(0);
        _audio_control.instance._play_sound(GetComponent<AudioSource>());
        _road_generator.instance._GameOver();
    }

    public void _add_coin()
    {
        _road_generator.instance._update_score();
    }

    public void _retryplayer()
    {
        // Resets only the lane index, since _start_pos sets the position, and shows the last
        // sprite in _sprites_damage.
        _player_lane = _start_player_on_lane;
        _change_sprite(_sprites_damage.Length - 1);
    }

    public void _change_sprite(int _dam)
    {
        // An index at or past the end, or an empty array, leaves the sprite unchanged.
        if (_sprites_damage.Length > 0 && _dam < _sprites_damage.Length)
        {
            GetComponent<SpriteRenderer>().sprite = _sprites_damage[_dam];
        }
    }
}
