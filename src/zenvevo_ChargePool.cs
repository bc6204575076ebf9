using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inactive clones of the creator's charge prefab, handed out by zenvevo_ChargeCreator.
/// </summary>
public class zenvevo_ChargePool : MonoBehaviour
{
	#region Variables

	public static zenvevo_ChargePool Instance;

	[SerializeField]
	private int _poolSize;

	private List<GameObject> _pool;

	#endregion

	#region Functions

	private void Awake()
	{
		Instance = this;
		_pool = new List<GameObject>();
		GameObject prefab = FindObjectOfType<zenvevo_ChargeCreator>()._chargePrefab;
		for (int i = 0; i < _poolSize; i++)
		{
			GameObject go = Instantiate(prefab);
			go.SetActive(false);
			_pool.Add(go);
		}
	}

	/// <summary>
	/// The first inactive charge, or null when all are in use.
	/// </summary>
	public GameObject GetPooledCharge()
	{
		return _pool.Find(go => !go.activeSelf);
	}

	#endregion
}
