/*
 * In-memory sprite cache keyed by string, held in two parallel lists where keys[i] maps to
 * values[i]; every method keeps the two lists aligned by index. The object survives scene loads,
 * and eviction is oldest-first because lookups do not reorder entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class CacheController : MonoBehaviour {

	public List<string> keys;
	public List<Sprite> values;

	/// <summary>
	/// Eviction starts only once more than CacheCount entries are held, so with 30 the lists reach
	/// 31 entries before the oldest is dropped.
	/// </summary>
	public int CacheCount = 30;

	void Awake()
	{
		DontDestroyOnLoad (gameObject);
		keys = new List<string>();
		values = new List<Sprite>();

	}

	public void Add(string key,Sprite value){
		// Adding an existing key does nothing; the first sprite stored for it is kept.
		if (!keys.Contains (key)) {
			if (keys.Count > CacheCount) {
				keys.RemoveAt (0);
				values.RemoveAt (0);
			}
			keys.Add (key);
			values.Add (value);
			
		}
	}
	public void Remove(string key){
		if (keys.Contains (key)) {
			int index = keys.IndexOf (key);
			values.RemoveAt (index);
			keys.Remove (key);
		}
	}
	public Sprite ValueForKey(string key){
		if (keys.Contains (key)) {
			int index = keys.IndexOf (key);
			if(index < values.Count)
			{
				return values [index];
			}
		}
			return null ;
	}
	/// <summary>
	/// Clears all the cached keys and values.
	/// </summary>
	public void ClearCache(){
		keys.Clear ();
		values.Clear ();
	}
}
