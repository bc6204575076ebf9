using UnityEngine;

/// <summary>
/// The 3D bench's origin and turn, which place the 2D plan in the 3D view.
/// </summary>
public class zenvevo_GameWorld : MonoBehaviour
{
	#region Variables

	private static zenvevo_GameWorld _instance;

	[SerializeField]
	private Vector3 _offset;

	[SerializeField]
	private Vector3 _rotation;

	#endregion

	#region Functions

	private void Awake()
	{
		_instance = this;
	}

	public static Vector3 GetOffset()
	{
		return _instance._offset;
	}

	public static Quaternion GetOffsetRotation()
	{
		return Quaternion.Euler(_instance._rotation);
	}

	#endregion
}
