/*
 * Sits on the first tile of each road row: the zone the row belongs to, and the pooled coins and
 * obstacles laid on the row, which go back to their pools when the row is recycled.
 */
using System.Collections.Generic;
using UnityEngine;

public class _stg_dats : MonoBehaviour {

	public int _zone;
	public List<GameObject> _coins = new List<GameObject>();
	public List<GameObject> _enemies = new List<GameObject>();
}
