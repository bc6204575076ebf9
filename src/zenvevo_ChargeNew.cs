/*
 * Holds one charge's blast parameters, up to five outgoing connections drawn as lines with mesh
 * colliders, and a 3D position derived each frame from its 2D one. While _connectingCharges is
 * set, releasing the mouse over another charge adds a connection. The blaster's charge then
 * spreads _connected through the graph and pushes cumulative delays along it. StartExplode runs a
 * coroutine that waits _totalDelay milliseconds and then, if connected and the force is positive,
 * plays effects. In 3D it also carves the destructible field with a radius and length from
 * CalculateEffect and, for strong charges, throws pooled debris.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class zenvevo_ChargeNew : MonoBehaviour
{
	#region Variables

	/// <summary>
	/// Slot in the creator's list; also used to thin out charge sounds.
	/// </summary>
	public int index;

	public bool _selected;

	public Vector3 _position3d;

	private zenvevo_SelectedMode _mode;

	private zenvevo_destructibleFieldNew _field;

	[SerializeField]
	private ParticleSystem _particle2d;

	[SerializeField]
	private ParticleSystem _particle3d;

	[SerializeField]
	private GameObject _mesh;

	public float _diameter;

	public float _length;

	public float _explosiveLength;

	public float _angle;

	public float _delay;

	public float _totalDelay;

	public float _force;

	public bool _connected;

	public bool _connectingCharges;

    /// <summary>
    /// CalculateDelay only descends into charges with this flag set, and clears it on entry.
    /// </summary>
    public bool _needsRecalculation;

	/// <summary>
	/// At most five entries; null marks a freed slot so entries keep matching their line renderer.
	/// </summary>
	public List<zenvevo_ChargeNew> _connectedCharges;

	/// <summary>
	/// Six lines: 0–4 mirror the connection slots, and 5 is the preview line shown while
	/// connecting.
	/// </summary>
	public LineRenderer[] _connectionLines;

	[SerializeField]
	private Material _lineRendererMaterial;

	/// <summary>
	/// One baked mesh per line, used as that line's collider mesh.
	/// </summary>
	private Mesh[] linemesh = new Mesh[6];

	/// <summary>
	/// Set at the first 3D explosion; hides the mesh and prevents a second carve.
	/// </summary>
	public bool _exploded;

	#endregion

	#region Functions

	private void Awake()
	{
		_connectedCharges = new List<zenvevo_ChargeNew>();
		_mode = FindObjectOfType<zenvevo_SelectedMode>();
		_field = FindObjectOfType<zenvevo_destructibleFieldNew>();

		InitLineRenderers();
	}

	private void Update()
	{
		if (_connectingCharges)
		{
			ConnectCharge();
		}

		UpdateLineRenderers();
		UpdateMesh();

		// Example: length 10, diameter 100, explosive length 50 give 50000/50000 = 1.
		_force = _length * _diameter * _explosiveLength / 50000f;

		// Maps the 2D point (x,y) to (-x,0,-y), then applies the game world's rotation and offset.
		_position3d = zenvevo_GameWorld.GetOffsetRotation() * new Vector3(-transform.position.x, 0f, -transform.position.y) + zenvevo_GameWorld.GetOffset();
	}

	private void InitLineRenderers()
	{
		_connectionLines = new LineRenderer[6];
		GameObject container = new GameObject();
		container.transform.parent = this.transform;
		container.transform.name = "Linerenderer Container";
		for (int i = 0; i < 6; i++)
		{
			linemesh[i] = new Mesh();

			GameObject lineRendererObject = new GameObject();
			lineRendererObject.transform.parent = container.transform;
			lineRendererObject.transform.name = "Linerenderer";
			_connectionLines[i] = lineRendererObject.AddComponent<LineRenderer>();
			_connectionLines[i].widthMultiplier = 0.5f;
			_connectionLines[i].material = _lineRendererMaterial;
			_connectionLines[i].alignment = LineAlignment.TransformZ;
			_connectionLines[i].enabled = false;
			// The collider lets raycasts hit connection lines.
			lineRendererObject.AddComponent<MeshCollider>();
		}
	}

	private void ConnectCharge()
	{
		if (Input.GetKeyUp(KeyCode.Mouse0))
		{
			RaycastHit hitInfo;

			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo))
			{
				zenvevo_ChargeNew chargeNew = hitInfo.transform.GetComponent<zenvevo_ChargeNew>();
				if (chargeNew == null)
				{
					// Hits on a child, such as another charge's line collider, resolve to the
					// owning charge.
					chargeNew = hitInfo.transform.GetComponentInParent<zenvevo_ChargeNew>();
				}

				if (chargeNew != null && hitInfo.transform.gameObject != this.gameObject && chargeNew != this)
				{
					// A link is refused if it exists in either direction.
					if (!_connectedCharges.Contains(chargeNew) && !chargeNew._connectedCharges.Contains(this))
					{
						if (_connectedCharges.Count < 5)
						{
							_connectedCharges.Add(chargeNew);
						}
						else
						{
							// When all five slots are filled, the first null slot is reused; with
							// no null slot, no link is added.
							for (int i = 0; i < 5; i++)
							{
								if (_connectedCharges[i] == null)
								{
									_connectedCharges.RemoveAt(i);
									_connectedCharges.Insert(i, chargeNew);
									break;
								}
							}
						}
					}
					else
					{
						Debug.Log("No connections were made, already connected");
					}
				}
				else
				{
					Debug.Log("No connections were made, invalid target or connections are full");
				}
			}
			// Connecting mode ends on any mouse release, whether or not a link was made.
			_connectingCharges = false;

			zenvevo_blasterNew blaster = FindObjectOfType<zenvevo_blasterNew>();
			if (blaster)
			{
				if (blaster._connectedCharge)
				{
					// Connection state and delays are recomputed from the blaster's charge, the
					// root of the graph.
					blaster._connectedCharge.CheckConnection();
					blaster._connectedCharge.CalculateDelay();
				}
			}
		}
	}

	private void UpdateLineRenderers()
	{
		if (_connectingCharges)
		{
			_connectionLines[5].enabled = true;
			if (_mode._viewMode == zenvevo_SelectedMode.ViewMode.view2D)
			{
				_connectionLines[5].SetPosition(0, transform.position + Vector3.forward * 1.5f);
				_connectionLines[5].SetPosition(1, Camera.main.ScreenToWorldPoint(Input.mousePosition) + Vector3.forward * 1.5f);
			}
			else
			{

				// In 3D, the preview end lies along the mouse ray at the same distance from the
				// camera as the charge.
				float distance = Vector3.Distance(Camera.main.transform.position, _position3d);

				Vector3 target = Camera.main.ScreenPointToRay(Input.mousePosition).GetPoint(distance);
				_connectionLines[5].SetPosition(0, _position3d);
				_connectionLines[5].SetPosition(1, target);
			}
		}
		else
		{
			_connectionLines[5].enabled = false;
		}

		for (int i = 0; i < _connectedCharges.Count; i++)
		{
			MeshCollider collider = _connectionLines[i].GetComponent<MeshCollider>();
			if (_connectedCharges[i] != null)
			{
				_connectionLines[i].enabled = true;
				_connectionLines[i].SetPosition(0, transform.position + Vector3.forward * 1.5f);
				_connectionLines[i].SetPosition(1, _connectedCharges[i].transform.position + Vector3.forward * 1.5f);
				// Baking refreshes the mesh so the collider follows the line's new endpoints.
				_connectionLines[i].BakeMesh(linemesh[i], false);
				collider.transform.position = Vector3.zero; //Bypass transform moving mesh
				collider.sharedMesh = linemesh[i];
			}
			else
			{
				_connectionLines[i].enabled = false;
				linemesh[i].Clear();
			}
		}
	}

	private void UpdateMesh()
	{
		// Example: diameter 100 gives a horizontal scale of 0.5; the height stays 0.25.
		Vector3 scale = Vector3.one * _diameter / 200f;
		scale.y = .25f;
		_mesh.transform.position = _position3d;
		_mesh.transform.localScale = scale;

		_mesh.SetActive(!_exploded);
	}

	public void HideConnectionLines()
	{
		for (int i = 0; i < _connectedCharges.Count; i++)
		{
			_connectionLines[i].SetPosition(0, transform.position + Vector3.forward * 1.5f);
			_connectionLines[i].SetPosition(1, transform.position + Vector3.forward * 1.5f);
			_connectionLines[i].enabled = false;
		}
	}

	public void RemoveConnection(int index)
	{
		if (index < 0)
		{
			return;
		}
		if (_connectedCharges[index] != null)
		{
			_connectedCharges.RemoveAt(index);
			// Nulling instead of removing keeps later connections aligned with their line indices.
			_connectedCharges.Insert(index, null);
		}
	}

	public void RemoveConnections()
	{
		// After Clear, Count is 0, so UpdateLineRenderers no longer touches the lines; they are
		// disabled here instead.
		_connectedCharges.Clear();
		for (int i = 0; i < _connectionLines.Length; i++)
		{
			_connectionLines[i].enabled = false;
		}
	}

    public void CheckConnection()
	{
		if (_connectedCharges.Count > 0)
		{
			foreach (zenvevo_ChargeNew chargeNew in _connectedCharges)
			{
				if (chargeNew != null)
				{
					// _connected is set before recursing, so cycles in the graph terminate.
					if (!chargeNew._connected)
					{
						chargeNew._connected = true;
						chargeNew.CheckConnection(); // Apply connection through newly connected charges    
					}
				}
			}
		}
	}


	public void CalculateDelay()
    {
		// Example: root total 0, child delay 25 gives the child 25, and a grandchild with delay 25
		// gets 50.
		_needsRecalculation = false;
		if (_connectedCharges.Count > 0)
		{
			foreach (zenvevo_ChargeNew chargeNew in _connectedCharges)
			{
				if (chargeNew != null)
				{
					if (chargeNew._needsRecalculation)
					{
						chargeNew._totalDelay = _totalDelay + chargeNew._delay;
						chargeNew.CalculateDelay();
					}
				}
			}
		}
    }

	private void SpawnDebris()
	{
		// Unburied length: length 10 with explosive length 50 gives 5; when it is at most 0.5, the
		// first half of the debris flies straight up.
		float split = _length - _length * (_explosiveLength / 100f);
		split = Mathf.Clamp(split, 0f, _length);
		// The angle tilts the launch toward forward; 30 gives up + forward, i.e. 45 degrees.
		Vector3 anglevec = Vector3.up + transform.forward * (_angle / 30f);
		// Stronger charges give smaller, more numerous pieces, e.g. force 2 gives scale 0.25 ×
		// [0.5,1.5], and about 4 pieces before the random spread.
		float debrisScale = 0.5f / _force;
		debrisScale *= Random.Range(.5f, 1.5f);
		debrisScale = Mathf.Clamp(debrisScale, .01f, .5f);

		int maxdebris = Mathf.FloorToInt(1f / debrisScale);
		maxdebris = Mathf.RoundToInt(maxdebris * Random.Range(0.5f, 1.5f));

		for (int i = 0; i < maxdebris; i++)
		{
			GameObject go = zenvevo_debrisPool.SharedInstance.GetPooledObject();
			if (go != null)
			{
				Vector3 heightVector;
				if (split <= .5f && i <= maxdebris / 2)
				{
					heightVector = Vector3.Normalize(Vector3.up +
									Vector3.left * Random.Range(-.25f, .25f) + Vector3.forward * Random.Range(-.25f, .25f) + Vector3.up * Random.Range(-.25f, .25f));
				}
				else
				{
					heightVector = Vector3.Normalize(anglevec +
									Vector3.left * Random.Range(-.5f, .5f) + Vector3.forward * Random.Range(-.5f, .5f) + Vector3.up * Random.Range(-.5f, .5f));
				}

				go.SetActive(true);
				Vector3 offset = new Vector3(Random.value, Random.value * 2f, Random.value);
				// The random factor can be negative, scattering pieces on both sides of the
				// charge.
				go.transform.position = _position3d + offset * Random.Range(-2.5f, 2.5f);
				go.GetComponent<zenvevo_debris>().SetSize(debrisScale);
				Rigidbody rigidbody = go.GetComponent<Rigidbody>();
				rigidbody.velocity = Vector3.zero;
				rigidbody.rotation = Quaternion.identity;
				rigidbody.AddForce(heightVector * 3500f, ForceMode.Impulse);
				Vector3 torque = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
				rigidbody.AddTorque((heightVector + torque) * 7500f); // Add torque
			}
		}
	}

	

	private IEnumerator Explode()
	{
		// Recomputed so parameter changes since the last Update are used.
		_force = _length * _diameter * _explosiveLength / 50000f;

		FindObjectOfType<zenvevo_blasterNew>().StartConnecting();
		// _totalDelay is in milliseconds.
		yield return new WaitForSeconds(_totalDelay / 1000f);

		if (_connected)
		{
			if (_force > 0f)
			{
				// Only every chargeCountReduction-th index plays a sound.
				if (index % BlastingAudioManager.instance.chargeCountReduction == 0)
				{
					BlastingAudioManager.instance.PlayChargeSounds(transform);
				}

				if (_mode._viewMode == zenvevo_SelectedMode.ViewMode.view2D)
				{
					if (_particle2d)
					{
						_particle2d.Play();
					}
				}
				else
				{
					if (!_exploded)
					{
						_exploded = true;
						if (_particle3d)
						{
							_particle3d.transform.position = _position3d + Vector3.down * 15f;
							_particle3d.Play();
						}

						if (_field)
						{
							// Voxel coordinates: the offset from the field divided by the voxel
							// size, rounded.
							Vector3Int pos = Vector3Int.RoundToInt((_position3d - _field.transform.position) / _field._voxelSize);
							
							// CalculateEffect may rescale _force, which affects both the carve and
							// the debris threshold below.
							CalculateEffect(out int radius, out int length);

							_field.Explode(pos.x, pos.y, pos.z, radius, length, Mathf.RoundToInt(_angle), _force);
							if (_force >= 1f)
							{
								SpawnDebris();
							}
						}
					}
				}
			}
		}
	}

	private void CalculateEffect(out int radius, out int length)
	{
		float maxForce = 1522.5f;
		// Example: explosive length 50, length 10, diameter 300 give 5·300/1522.5 ≈ 0.985, so the
		// first band applies: radius round(6)+1 = 7, length 10, force unchanged.
		float force = (_explosiveLength * _length / 100f) * _diameter / maxForce;
		if (force >= 0.9f && force <= 1.1f)
		{
			radius = Mathf.RoundToInt(_explosiveLength * _diameter / 2500f) + 1;
			length = Mathf.RoundToInt(_length);
		}
		else if (force >= 0.5f && force < 0.9f)
		{
			radius = Mathf.RoundToInt(_explosiveLength * _diameter / 5000f) + 1;
			length = Mathf.RoundToInt(_length / Random.Range(1f, 3f));
			_force /= 1.5f;
		}
		else if (force < 0.5f)
		{
			radius = Mathf.RoundToInt(Random.value * _explosiveLength * _diameter / 7500f) + 1;
			length = Mathf.RoundToInt(_length / 3f);
			_force /= 2.5f;
		}
		else if (force > 1.1f && force <= 1.5f)
		{
			radius = Mathf.RoundToInt((_explosiveLength * _diameter / 2000f) * Random.Range(1f, 1.25f)) + 1;
			length = Mathf.RoundToInt(_length);
			_force *= 1.25f;
		}
		else if (force > 1.5f)
		{
			radius = Mathf.RoundToInt((_explosiveLength * _diameter / 1500f) * Random.Range(0.5f, 1.5f)) + 1;
			length = Mathf.RoundToInt(_length + Random.value);
			_force *= 1.5f;
		}
		else
		{
			// The bands cover every real ratio, so this is reached only for NaN.
			radius = 0;
			length = 0;
		}
	}

	public void StartExplode()
	{
		// Runs as a coroutine so the delay does not block the frame.
		StartCoroutine(Explode());
	}

	#endregion
}
