/*
 * Plays layered blasting audio for a charge: an immediate ignition, explosion and debris sounds
 * after random delays, and a rumble on one dedicated source. Each layer takes an AudioSource from
 * its own pool, gives it a random clip and pitch, moves it to the charge and schedules it on the
 * DSP clock, optionally adding the sound's travel time to the main camera. While enabled, a
 * view-mode delegate switches every pooled source between 2D and 3D blend. Awake sets a static
 * instance and keeps the object across scene loads.
 */
using UnityEngine;

public class BlastingAudioManager : MonoBehaviour
{
    public static BlastingAudioManager instance;

    public bool useDistanceDelay;
    /// <summary>
    /// Holds the last computed travel delay; it is recalculated only while useDistanceDelay is true
    /// and is otherwise added unchanged.
    /// </summary>
    float soundDelay;

    //Rumble
    [Space]
    public bool playRumble = true;
    public AudioSource rumbleSource;
    public AudioClip[] rumbleClips;

    //Ignition
    [Space]
    public bool playIgnition = true;
    public float ignitionVolume;
    public AudioClip[] ignitionClips;
    public zenvevo_audioPool ignitionsPool;

    //Explosions
    [Space]
    public bool playExplosion = true;
    public float explosionVolume;
    public AudioClip[] explosionClips;
    public zenvevo_audioPool explosionsPool;

    /// <summary>
    /// Seconds range fed to Random.Range for each explosion's start offset.
    /// </summary>
    [SerializeField]
    float explosionsDelayMin, explosionsDelayMax;

    //Debris
    [Space]
    public bool playDebris = true;
    public float debrisVolume;
    public AudioClip[] debrisClips;
    public zenvevo_audioPool debrisPool;

    [SerializeField]
    float debrisDelayMin, debrisDelayMax;

    //Charge Count Reduction
    [Space]
    [Tooltip("Play a charge sound every this many charges. 2 = skip every other")]
    public int chargeCountReduction = 10;

    //-------------------- //

    void Awake()
    {
        instance = this;

        DontDestroyOnLoad(this);
    }

    //-------------------- //

    private void OnEnable()
    {
        // Unsubscribed in OnDisable so the static delegate does not call a disabled or destroyed
        // manager.
        zenvevo_toggleViewModeNew.viewModeChangedDelegate += ToggleAudioSpace;
    }

    private void OnDisable()
    {
        zenvevo_toggleViewModeNew.viewModeChangedDelegate -= ToggleAudioSpace;
    }

    void ToggleAudioSpace(ViewMode mode)
    {
        switch (mode)
        {
            case ViewMode.view2D:
                SetSpatialBlendForPools(0);
                break;

            case ViewMode.view3D:
                SetSpatialBlendForPools(1);
                break;
        }
    }

    /// <summary>
    /// 0 makes sources fully 2D and 1 fully 3D; rumbleSource is not changed.
    /// </summary>
    void SetSpatialBlendForPools(int blend)
    {
        //set each pool's spatial blend
        foreach (AudioSource src in ignitionsPool._audioPool)
        {
            src.spatialBlend = blend;
        }

        foreach (AudioSource src in explosionsPool._audioPool)
        {
            src.spatialBlend = blend;
        }

        foreach (AudioSource src in debrisPool._audioPool)
        {
            src.spatialBlend = blend;
        }
    }

    //--------------------//

    public void PlayChargeSounds(Transform chargeTransform)
    {
        if (playIgnition)
        {
            PlayDelayedSoundFromPool(chargeTransform, ignitionsPool, 0.0f, ignitionClips, ignitionVolume);
        }

        if (playExplosion)
        {
            PlayDelayedSoundFromPool(chargeTransform, explosionsPool, Random.Range(explosionsDelayMin, explosionsDelayMax), explosionClips, explosionVolume);
        }
        
        if (playDebris)
        {
            PlayDelayedSoundFromPool(chargeTransform, debrisPool, Random.Range(debrisDelayMin, debrisDelayMax), debrisClips, debrisVolume);
        }

        if (playRumble)
        {
            // Integer Random.Range excludes its upper bound, so the index stays valid; an empty
            // array would throw.
            rumbleSource.clip = rumbleClips[Random.Range(0, rumbleClips.Length)];
            rumbleSource.Play();
        }
    }

    void PlayDelayedSoundFromPool(Transform chargeTransform, zenvevo_audioPool pool, float poolDelay, AudioClip[] clips, float vol)
    {
        // When the pool returns null, this layer is skipped for the charge.
        AudioSource aud = pool.GetPooledAudio();

        if (aud != null)
        {
            aud.clip = clips[Random.Range(0, clips.Length)];
            aud.pitch = Random.Range(0.8f, 1.2f);
            aud.volume = vol;

            // Uses the manager's own position when no charge transform is given.
            Vector3 soundPosition = chargeTransform != null ? chargeTransform.position : transform.position;

            float distance = Vector3.Distance(soundPosition, Camera.main.transform.position);

            aud.gameObject.transform.position = soundPosition;

            if (useDistanceDelay)
            {
                // Divides metres by 343 m/s, the speed of sound; 686 m from the camera gives a 2 s
                // delay.
                soundDelay = distance / 343; //Speed of sound
            }

            // Scheduling on the DSP clock keeps offsets exact; a 0.5 s pool delay plus 2 s travel
            // plays at dspTime + 2.5.
            double playTime = AudioSettings.dspTime + poolDelay + soundDelay;

            aud.PlayScheduled(playTime);
        }
    }

    //--------------------//

    public void StopBlastingSounds()
    {
        ignitionsPool.StopAudio();
        explosionsPool.StopAudio();
        debrisPool.StopAudio();
        rumbleSource.Stop();
    }
}
