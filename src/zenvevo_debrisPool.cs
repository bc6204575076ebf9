using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inactive clones of the debris prefab, thrown by exploding charges.
/// </summary>
public class zenvevo_debrisPool : MonoBehaviour
{
	#region Variables

	public static zenvevo_debrisPool SharedInstance;

	[SerializeField]
	private GameObject _debrisPrefab;

	[SerializeField]
	private int _poolSize;

	private List<GameObject> _pool;

	#endregion

	#region Functions

	private void Awake()
	{
		SharedInstance = this;
		_pool = new List<GameObject>();
		for (int i = 0; i < _poolSize; i++)
		{
			GameObject go = Instantiate(_debrisPrefab);
			go.SetActive(false);
			_pool.Add(go);
		}
	}

	/// <summary>
	/// The first inactive piece, or null when all are in use.
	/// </summary>
	public GameObject GetPooledObject()
	{
		return _pool.Find(go => !go.activeSelf);
	}

	#endregion
}
