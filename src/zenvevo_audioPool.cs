using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AudioSources on child objects, handed out to BlastingAudioManager.
/// </summary>
public class zenvevo_audioPool : MonoBehaviour
{
	#region Variables

	public List<AudioSource> _audioPool;

	[SerializeField]
	private int _poolSize;

	#endregion

	#region Functions

	private void Awake()
	{
		_audioPool = new List<AudioSource>();
		for (int i = 0; i < _poolSize; i++)
		{
			GameObject go = new GameObject("Pooled Audio");
			go.transform.parent = transform;
			_audioPool.Add(go.AddComponent<AudioSource>());
		}
	}

	/// <summary>
	/// The first source that is not playing, or null when all are busy.
	/// </summary>
	public AudioSource GetPooledAudio()
	{
		return _audioPool.Find(src => !src.isPlaying);
	}

	public void StopAudio()
	{
		foreach (AudioSource src in _audioPool)
		{
			src.Stop();
		}
	}

	#endregion
}
