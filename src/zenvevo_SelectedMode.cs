using UnityEngine;

/// <summary>
/// Holds the charge and view modes; outside New mode a click on a charge selects it or starts a wire
/// from it.
/// </summary>
public class zenvevo_SelectedMode : MonoBehaviour
{
	#region Variables

	public enum ChargeMode { New, Select, Connect }

	public enum ViewMode { view2D, view3D }

	public ChargeMode _chargeMode;

	public ViewMode _viewMode;

	#endregion

	#region Functions

	private void Update()
	{
		if (SimpleFileBrowser.FileBrowser.IsOpen || _chargeMode == ChargeMode.New || !Input.GetKeyDown(KeyCode.Mouse0))
		{
			return;
		}

		RaycastHit hitInfo;
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, 5f))
		{
			zenvevo_ChargeNew chargeNew = hitInfo.transform.GetComponentInParent<zenvevo_ChargeNew>();
			if (chargeNew == null)
			{
				return;
			}
			if (_chargeMode == ChargeMode.Select)
			{
				chargeNew._selected = !chargeNew._selected;
			}
			else
			{
				// The charge finishes the wire itself when the button is released.
				chargeNew._connectingCharges = true;
			}
		}
	}

	#endregion
}
