using UnityEngine;

/// <summary>
/// The blaster wired to the first charge: it rebuilds the chain of connected charges and fires them.
/// </summary>
public class zenvevo_blasterNew : MonoBehaviour
{
	#region Variables

	public zenvevo_ChargeNew _connectedCharge;

	private zenvevo_ChargeCreator _creator;

	#endregion

	#region Functions

	private void Awake()
	{
		_creator = FindObjectOfType<zenvevo_ChargeCreator>();
	}

	/// <summary>
	/// Marks every placed charge unconnected and due for recalculation, then walks the links from the
	/// wired charge, which starts the chain with its own delay.
	/// </summary>
	public void StartConnecting()
	{
		foreach (zenvevo_ChargeNew chargeNew in _creator._chargeList)
		{
			if (chargeNew == null)
			{
				continue;
			}
			chargeNew._connected = false;
			chargeNew._needsRecalculation = true;
		}

		_connectedCharge._connected = true;
		_connectedCharge._totalDelay = _connectedCharge._delay;
		_connectedCharge.CheckConnection();
		_connectedCharge.CalculateDelay();
	}

	/// <summary>
	/// The fire button: every placed charge starts its countdown.
	/// </summary>
	public void Blast()
	{
		foreach (zenvevo_ChargeNew chargeNew in _creator._chargeList)
		{
			if (chargeNew != null)
			{
				chargeNew.StartExplode();
			}
		}
	}

	#endregion
}
