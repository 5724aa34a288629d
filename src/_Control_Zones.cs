/*
 * Builds the list of zones the road generator loads and hands out their indices one at a time. On
 * Awake the list is either sorted by load distance or filled with ten random zones. Each entry's
 * name is then turned into an index in _road_generator._game_zones. _next_zone returns the current
 * entry and sets the generator's _meters_to_change to the next entry's distance. When the list
 * runs out, it appends ten more random zones in random mode, or otherwise sets that distance to -1.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class _Control_Zones : MonoBehaviour
{
    public List<_load_zones> _zones_random;
    public bool _randomize_all_zones;

    [HideInInspector]
    public int _next_load;

    void Awake()
    {
        if (!_randomize_all_zones)
            _zones_random = (from _z in _zones_random
                             orderby _z._meters_to_load ascending
                             select _z).ToList();
        else
            _add_random_zones();

        for (int _z = 0; _z < _zones_random.Count; _z++)
        {
            _zones_random[_z]._zone_id = _name_to_ID(_zones_random[_z]._name_zone_to_load);
        }
    }

    int _name_to_ID(string _name)
    {
        // -1 is kept when no game zone has that name.
        int _id = -1;
        for (int _i = 0; _i < GetComponent<_road_generator>()._game_zones.Length; _i++)
        {
            if (_name == GetComponent<_road_generator>()._game_zones[_i]._name)
            {
                _id = _i;
                break;
            }
        }
        return _id;
    }

    public int _next_zone()
    {
        int _next_id = _next_load;
        _next_load++;
        if (_next_load == _zones_random.Count && _randomize_all_zones)
            _add_random_zones(GetComponent<_road_generator>()._meters_to_change);

        if (_next_load == _zones_random.Count)
        {
            GetComponent<_road_generator>()._meters_to_change = -1;
        }
        else
        {
            GetComponent<_road_generator>()._meters_to_change = _zones_random[_next_load]._meters_to_load;
        }
        return _next_id;
    }

    public void _add_random_zones(int _m = 0)
    {
        // With _m at 0 the list is rebuilt: the first zone gets distance 0 and each later one 25
        // to 249 more. Otherwise ten zones are appended, each 25 to 249 past the one before, e.g.
        // from 300 the first lands at 325 to 549.
        if (_m == 0)
            _zones_random.Clear();

        // Appended zones start from the list's last name, so no name comes twice in a row.
        string _last = _zones_random.Count > 0 ? _zones_random[_zones_random.Count - 1]._name_zone_to_load : string.Empty;
        for (int _r = 0; _r < 10; _r++)
        {
            string _name = _name_zone(_last);
            _last = _name;
            if (_zones_random.Count > 0)
                _m += Random.Range(25, 250);

            _load_zones _z = new _load_zones(_name, _m);
            _z._zone_id = _name_to_ID(_name);
            _zones_random.Add(_z);
        }
    }

    string _name_zone(string _last)
    {
        int _z_max = _road_generator.instance._game_zones.Length;
        List<string> _z_names = new List<string>();
        for (int _z = 0; _z < _z_max; _z++)
        {
            string _name = _road_generator.instance._game_zones[_z]._name;
            // Leaving out the last picked name keeps two zones in a row from having the same name.
            if (_name != _last)
                _z_names.Add(_name);
        }
        return _z_names[Random.Range(0, _z_names.Count)];
    }
}
