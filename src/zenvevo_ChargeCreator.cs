/*
 * Places charges on a grid snapped to the mouse in 2D view and keeps them in _chargeList. Each
 * frame Update snaps the cursor to the grid. In New mode a click takes a charge from the pool,
 * parents it under a container, copies the creator's current parameters into it and appends it;
 * when no blaster exists yet, one is spawned and wired to that charge. Delete deactivates selected
 * charges, leaving null slots so the remaining indices stay valid, and then drops connections that
 * point to deactivated charges. UpdateChargeDelays resets accumulated delays, reapplies the delay
 * and asks the blaster to StartConnecting.
 */
using System.Collections.Generic;
using UnityEngine;

public class zenvevo_ChargeCreator : MonoBehaviour
{
	#region Variables

	public GameObject _chargePrefab;

	public GameObject _blasterPrefab;

	private GameObject _chargeContainer;

	/// <summary>
	/// A charge's index equals its slot here; removed charges leave null entries instead of
	/// shifting later charges down.
	/// </summary>
	public List<zenvevo_ChargeNew> _chargeList;

	private zenvevo_SelectedMode _mode;

	private zenvevo_ChargeSettings _settings;

	private Vector2 _pos;

	public Vector2 _gridSize;

	public float _diameter;

	public float _length;

	public float _explosiveLength;

	public float _angle;

	public float _delay;

	#endregion

	#region Functions

	private void Start()
	{
		_chargeContainer = new GameObject("Active Charge Container");
		_chargeList = new List<zenvevo_ChargeNew>();
		_mode = FindObjectOfType<zenvevo_SelectedMode>();
		_settings = FindObjectOfType<zenvevo_ChargeSettings>();
	}

	private void Update()
	{
		if (SimpleFileBrowser.FileBrowser.IsOpen)
		{
			return;
		}
		GetSnappedPosition();

		if (_mode._chargeMode == zenvevo_SelectedMode.ChargeMode.New)
		{
			// By operator precedence this is a single click, or mouse held with left shift, which
			// places a charge every frame while both are held.
			if (Input.GetKeyDown(KeyCode.Mouse0) || Input.GetKey(KeyCode.Mouse0) && Input.GetKey(KeyCode.LeftShift))
			{
				CreateCharge();
			}
		}

		if (Input.GetKeyDown(KeyCode.Delete))
		{
			DestroyCharges();
		}
	}

	private void GetSnappedPosition()
	{
		Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		// Rounds the cursor to the nearest grid cell, e.g. grid (2,2) and mouse (3.2,-0.9) give
		// round(1.6)=2 and round(-0.45)=0, so _pos is (4,0).
		_pos = new Vector2(Mathf.RoundToInt(mousePosition.x / _gridSize.x),
							Mathf.RoundToInt(mousePosition.y / _gridSize.y)) * _gridSize;
	}

	private void CreateCharge()
	{
		if (_mode._viewMode == zenvevo_SelectedMode.ViewMode.view2D)
		{
			RaycastHit hitInfo;

			// Placement aborts when either ray hits something within 5 units that has no
			// LineRenderer; hits on connection lines still allow placement.
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, 5f))
			{
				if (hitInfo.transform.GetComponent<LineRenderer>() == null)
				{
					return;
				}
			}

			// The ray starts one unit in front of the snapped point at z=0 and looks along +z.
			if (Physics.Raycast(new Vector3(_pos.x, _pos.y, 0f) - Vector3.forward, Vector3.forward, out hitInfo, 5.0f))
			{
				if (hitInfo.transform.GetComponent<LineRenderer>() == null)
				{
					return;
				}
			}

			GameObject go = zenvevo_ChargePool.Instance.GetPooledCharge();
			// The pool may be empty, in which case nothing is placed.
			if (go == null)
			{
				return;
			}
			go.SetActive(true);

			go.transform.position = new Vector3(_pos.x, _pos.y, 1f);
			go.transform.parent = _chargeContainer.transform;

			zenvevo_ChargeNew chargeNew = go.GetComponent<zenvevo_ChargeNew>();
			// Set before Add so the index equals the new slot.
			chargeNew.index = _chargeList.Count;
			_chargeList.Add(chargeNew);

			chargeNew._diameter = _diameter;
			chargeNew._length = _length;
			chargeNew._explosiveLength = _explosiveLength;
			chargeNew._angle = _angle;
			chargeNew._delay = _delay;
			// The total starts at the charge's own delay until CalculateDelay accumulates it along
			// a chain.
			chargeNew._totalDelay = _delay;

			if (FindObjectOfType<zenvevo_blasterNew>() == null)
			{
				GameObject blaster = Instantiate(_blasterPrefab);
				// The blaster sits 3 units below the charge it is wired to.
				blaster.transform.position = go.transform.position - Vector3.up * 3f;
				blaster.transform.parent = _chargeContainer.transform;
				blaster.GetComponent<zenvevo_blasterNew>()._connectedCharge = chargeNew;
			}
		}
	}

	private void DestroyCharges()
	{
		// Iterates a copy because the loop replaces list entries.
		foreach (zenvevo_ChargeNew chargeNew in _chargeList.ToArray())
		{
			if (chargeNew != null && chargeNew._selected)
			{
				int index = _chargeList.IndexOf(chargeNew);
				_chargeList.RemoveAt(index);
				// Null is inserted so every later charge keeps index == slot.
				_chargeList.Insert(index, null);

				chargeNew.RemoveConnections();
				chargeNew.gameObject.SetActive(false);
			}
		}

		// Second pass clears connection slots that now point at charges deactivated above.
		foreach (zenvevo_ChargeNew chargeNew in FindObjectsOfType<zenvevo_ChargeNew>())
		{
			for (int i = 0; i < chargeNew._connectedCharges.Count; i++)
			{
				if (chargeNew._connectedCharges[i] != null)
				{
					if (!chargeNew._connectedCharges[i].gameObject.activeInHierarchy)
					{
						chargeNew.RemoveConnection(i);
					}
				}
			}
		}
	}

	public void UpdateChargeDelays()
	{
		// Scans for any selected charge; the break keeps the flag true once one is found.
		bool hasSelectedCharges = false;
		foreach (zenvevo_ChargeNew chargeNew in _chargeList)
		{
			if (chargeNew != null && chargeNew._selected)
			{
				hasSelectedCharges = true;
				break;
			}
			else
			{
				hasSelectedCharges = false;
			}
		}
		// With a selection, every total is reset but only selected charges take the new delay;
		// without one, all charges do.
		if (hasSelectedCharges)
		{
			foreach (zenvevo_ChargeNew chargeNew in _chargeList)
			{
				if (chargeNew == null)
				{
					continue;
				}
				chargeNew._totalDelay = 0f;

				if (chargeNew._selected)
				{
					chargeNew._delay = _delay;
				}
			}
		}
		else
		{
			foreach (zenvevo_ChargeNew chargeNew in _chargeList)
			{
				if (chargeNew == null)
				{
					continue;
				}
				chargeNew._totalDelay = 0f;
				chargeNew._delay = _delay;
			}
		}

		// Delays are rebuilt only when a blaster exists and is wired to a charge.
		zenvevo_blasterNew blasterNew = FindObjectOfType<zenvevo_blasterNew>();
		if (blasterNew != null && blasterNew._connectedCharge != null)
		{
			blasterNew.StartConnecting();
		}
	}

	#endregion
}
