using UnityEngine;

/// <summary>
/// One pooled piece of debris.
/// </summary>
public class zenvevo_debris : MonoBehaviour
{
	#region Functions

	public void SetSize(float size)
	{
		transform.localScale = Vector3.one * size;
	}

	#endregion
}
