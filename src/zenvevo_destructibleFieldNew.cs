using UnityEngine;

/// <summary>
/// A grid of voxel strengths that charges carve; a voxel at 0 or below is gone. Drawing it is left to
/// the renderer.
/// </summary>
public class zenvevo_destructibleFieldNew : MonoBehaviour
{
	#region Variables

	public float _voxelSize = 1f;

	[SerializeField]
	private Vector3Int _gridSize;

	public float[,,] _voxels;

	#endregion

	#region Functions

	private void Awake()
	{
		_voxels = new float[_gridSize.x, _gridSize.y, _gridSize.z];
		for (int x = 0; x < _gridSize.x; x++)
		{
			for (int y = 0; y < _gridSize.y; y++)
			{
				for (int z = 0; z < _gridSize.z; z++)
				{
					_voxels[x, y, z] = 1f;
				}
			}
		}
	}

	/// <summary>
	/// Takes force from every voxel within radius voxels of the hole's axis, which runs from (x, y, z)
	/// down for length voxels, leaning angle degrees from the vertical.
	/// </summary>
	public void Explode(int x, int y, int z, int radius, int length, int angle, float force)
	{
		Vector3 top = new Vector3(x, y, z);
		Vector3 axis = new Vector3(0f, -Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
		for (int i = 0; i < _gridSize.x; i++)
		{
			for (int j = 0; j < _gridSize.y; j++)
			{
				for (int k = 0; k < _gridSize.z; k++)
				{
					Vector3 voxel = new Vector3(i, j, k) - top;
					float along = Mathf.Clamp(Vector3.Dot(voxel, axis), 0f, length);
					if (Vector3.Distance(voxel, axis * along) <= radius)
					{
						_voxels[i, j, k] -= force;
					}
				}
			}
		}
	}

	#endregion
}
