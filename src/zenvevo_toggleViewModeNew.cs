using UnityEngine;

public enum ViewMode { view2D, view3D }

/// <summary>
/// The view button: flips zenvevo_SelectedMode between 2D and 3D and tells the listeners.
/// </summary>
public class zenvevo_toggleViewModeNew : MonoBehaviour
{
	#region Variables

	public static System.Action<ViewMode> viewModeChangedDelegate;

	#endregion

	#region Functions

	public void ToggleViewMode()
	{
		zenvevo_SelectedMode mode = FindObjectOfType<zenvevo_SelectedMode>();
		mode._viewMode = mode._viewMode == zenvevo_SelectedMode.ViewMode.view2D ? zenvevo_SelectedMode.ViewMode.view3D : zenvevo_SelectedMode.ViewMode.view2D;
		viewModeChangedDelegate?.Invoke((ViewMode)mode._viewMode);
	}

	#endregion
}
