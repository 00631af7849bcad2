/*
 * Caches prefabs loaded from Resources by path, so each is loaded once until freed; Scene frees
 * the names it used when it is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Britero
{
	public class PrefabManager
	{
		private static PrefabManager s_instance = null;
		private Dictionary<string, Object> m_loadedPrefabs = new Dictionary<string, Object>();

		private PrefabManager ()
		{
		}

		public static PrefabManager Instance 
		{ 
			get
			{
				if ( s_instance == null ) {
					s_instance = new PrefabManager ();
				}
				return s_instance; 
			} 
		}
		
		/// <summary>
		/// A null result for a missing resource is cached too, so later calls return null without
		/// loading again.
		/// </summary>
		public Object GetPrefab( string name )
		{
			if (m_loadedPrefabs.ContainsKey(name)) {
				return m_loadedPrefabs[name];
			}
			Object prefabObj = Resources.Load (name, typeof(GameObject));
			m_loadedPrefabs[name] = prefabObj;
			return prefabObj;
		}
		
		/// <summary>
		/// Removes only the cache entry, so the next GetPrefab for the name loads it again.
		/// </summary>
		public void FreePrefab( string name )
		{
			if (m_loadedPrefabs.ContainsKey(name)) {
				m_loadedPrefabs.Remove(name);
			}
		}
	}
}
