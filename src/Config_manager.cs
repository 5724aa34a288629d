/*
 * Serializable data classes that group the Inspector settings for road zones, lane and background
 * prefabs, key controls, enemy prefabs and zone loading. They hold no logic beyond two
 * constructors that copy their arguments into fields. Fields marked HideInInspector are hidden
 * from the Inspector and are not set anywhere in these classes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class _road_zone
{
    [Header("Road Name")]
    public string _name;
    [Header("Road Style")]
    public _lane [] _lane;
    public _random_type _random;
    [Header("Background Config")]
    public _background [] _background;
    /// <summary>
    /// The start and end limits use the same shape: left and right background objects plus an array
    /// of lane objects.
    /// </summary>
    public _background_limit _start_zone;
    public _background_limit _end_zone;
    public _random_type _random_background;
    [HideInInspector] public List<GameObject> _objects;
    [HideInInspector] public GameObject _full_zone;
    [HideInInspector] public float [] _road_p;
    [Header("Ememy/Obstacles Config")]
    public GameObject [] _Enemies_Type;
}

[System.Serializable]
public class _background
{
    public GameObject _left;
    public GameObject _right;
}

[System.Serializable]
public class _background_limit
{
    public GameObject _Background_Left;
    public GameObject _Background_Right;
    public GameObject [] _lane;
    [HideInInspector] public GameObject _go;
}

[System.Serializable]
public class _lane
{
    public GameObject [] _lane_files;
}

[System.Serializable]
public class _controls
{
    [Header("Android/IOS")]
    public bool _touch_screen_control;
    public KeyCode _left_key = KeyCode.LeftArrow;
    public KeyCode _right_key = KeyCode.RightArrow;
}

[System.Serializable]
public class _enemies_zone
{
    public int [] _enemy_num = new int [0];
    /// <summary>
    /// Stores the passed array reference itself, so later changes made through the caller's array
    /// also show up in this instance.
    /// </summary>
    public _enemies_zone (int [] _num)
    {
        _enemy_num = _num;
    }
}

[System.Serializable]
public class _enemy_list
{
    public GameObject _prefab;
    public List<GameObject> _enemy;
}

[System.Serializable]
public class _load_zones
{
    public string _name_zone_to_load;
    public int _meters_to_load;
    [HideInInspector] public int _zone_id;
    /// <summary>
    /// Only the name and meter count are set here, so a zone built this way keeps the default
    /// _zone_id of 0.
    /// </summary>
    public _load_zones (string _name, int _meters)
    {
        _name_zone_to_load = _name;
        _meters_to_load = _meters;
    }
}

[System.Serializable]
public enum _random_type
{
    Alternate,
    Random
}
