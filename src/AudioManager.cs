/*
 * Runs the game's audio: background music, looping room ambience placed in the world, and one-shot
 * 2D sound effects. Music plays on two non-looping sources that take turns; each new track
 * cross-fades from the active source to the idle one, and Update starts the next track when the
 * active one ends. DayManager's static events drive the storm and new-day sounds and switch
 * between the normal and storm playlists. Room ambience sources are pooled: a source whose object
 * is inactive is reused before a new one is created. A single instance is kept in Instance, and
 * any later copy destroys itself in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    [Header("Mixer Configuration")]
    [SerializeField] private AudioMixer mainMixer;
    [SerializeField] private AudioMixerGroup sfxGroup;
    [SerializeField] private AudioMixerGroup musicGroup;

    [Header("Music Playlists")]
    [SerializeField] private AudioClip[] normalPlaylists;
    [SerializeField] private AudioClip[] stormPlaylists;
    
    private bool _isStormActive = false;
    /// <summary>
    /// The two music sources swap roles on every track change; _activeMusicSource always points at
    /// the one fading in or playing.
    /// </summary>
    private AudioSource _musicSourceA;                  
    private AudioSource _musicSourceB;                 
    private AudioSource _activeMusicSource;           
    /// <summary>
    /// Non-null only while a cross-fade runs; Update checks it so that the source fading in is not
    /// replaced by yet another track.
    /// </summary>
    private Coroutine _musicTransitionCoroutine;

    [SerializeField] private float musicCrossfadeDuration = 2.0f; 
    [Range(0f, 1f)] [SerializeField] private float maxMusicVolume = 0.6f; 
    
    /// <summary>
    /// Both playlist cursors start at -1, so the first advance lands on index 0.
    /// </summary>
    private int _currentNormalIndex = -1;
    private int _currentStormIndex = -1;

    [Header("Room Looping SFX Settings")]
    [SerializeField] private List<RoomAudioSetting> roomSoundsSettings;
    
    /// <summary>
    /// Keyed by room type and holding the room's size in world units (tiles times 4), used to
    /// centre a looping source on its room.
    /// </summary>
    private Dictionary<RoomType, Vector2> _roomSizesDict = new Dictionary<RoomType, Vector2>();
    private Dictionary<RoomType, AudioData> _roomSoundsDict = new Dictionary<RoomType, AudioData>();
    /// <summary>
    /// Pool of every looping room source ever created, active or not.
    /// </summary>
    private List<AudioSource> _activeRoomSources = new List<AudioSource>();

    [System.Serializable]
    public struct RoomAudioSetting
    {
        public RoomType roomType;
        public AudioData audioData;
        
        [Header("Room Size in Grid (Tiles)")]
        public int width;
        public int height;
    }

    [Header("UI, Construction & Global SFX")]
    [SerializeField] private AudioData buttonClickNormal;
    [SerializeField] private AudioData buttonClickSpeed;
    [SerializeField] private AudioData pioneerDragStart;
    [SerializeField] private AudioData pioneerDropOnRoom;
    
    [SerializeField] private AudioData roomBuild;
    [SerializeField] private AudioData roomDemolish;
    [SerializeField] private AudioData roomUpgrade;
    
    [SerializeField] private AudioData expeditionReturn;
    [SerializeField] private AudioData expeditionDeath;
    
    [SerializeField] private AudioData newDayStart;
    [SerializeField] private AudioData solarStormStart;
    [SerializeField] private AudioData solarStormEnd;
    [SerializeField] private AudioData crisisWarning;
    [SerializeField] private AudioData taskSuccess;

    [Header("Game Over & Victory SFX")]
    [SerializeField] private AudioData gameVictory;
    [SerializeField] private AudioData gameOver;

    private float _normalSFXVolume;
    private bool _isSFXPaused;
    private const string SFX_VOLUME_PARAM = "SFXVolume";

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        // If a room type is listed more than once, only its first entry is used and later ones are
        // ignored.
        foreach (var setting in roomSoundsSettings)
        {
            if (!_roomSoundsDict.ContainsKey(setting.roomType))
            {
                _roomSoundsDict.Add(setting.roomType, setting.audioData);
                // A room 3 tiles wide and 2 high is stored as (12, 8).
                _roomSizesDict.Add(setting.roomType, new Vector2(setting.width * 4f, setting.height * 4f));
            }
        }
        
        // The music sources must exist before Start calls PlayNextMusicTrack.
        SetupMusicSources();
    }

    private void Start()
    {
        PlayNextMusicTrack();
        DayManager.OnStormStarted += HandleStormStarted;
        DayManager.OnStormEnded += HandleStormEnded;
        DayManager.OnDayChanged += HandleDayChanged;
        // The listener is muted and then restored to full volume half a second later by
        // EnableAudio.
        AudioListener.volume = 0f;
        Invoke(nameof(EnableAudio), 0.5f);
    }
    
    private void EnableAudio()
    {
        AudioListener.volume = 1f;
    }

    private void OnDestroy()
    {
        DayManager.OnStormStarted -= HandleStormStarted;
        DayManager.OnStormEnded -= HandleStormEnded;
        DayManager.OnDayChanged -= HandleDayChanged;
    }

    private void HandleStormStarted()
    {
        PlayEvent_SolarStorm(true);
        SetStormMusicActive(true); 
    }

    private void HandleStormEnded()
    {
        PlayEvent_SolarStorm(false);
        SetStormMusicActive(false);
    }

    private void HandleDayChanged()
    {
        PlayEvent_NewDay();
    }

    private void Update()
    {
        // Starts the next track once the active one has finished. If the current playlist is
        // empty, PlayNextMusicTrack returns without playing anything, so this check passes again
        // on every frame.
        if (_activeMusicSource != null && !_activeMusicSource.isPlaying && _musicTransitionCoroutine == null)
        {
            PlayNextMusicTrack();
        }
    }

    private void SetupMusicSources()
    {
        _musicSourceA = new GameObject("MusicSource_A").AddComponent<AudioSource>();
        _musicSourceB = new GameObject("MusicSource_B").AddComponent<AudioSource>();

        _musicSourceA.transform.SetParent(transform);
        _musicSourceB.transform.SetParent(transform);

        _musicSourceA.spatialBlend = 0f; 
        _musicSourceB.spatialBlend = 0f;
        
        _musicSourceA.loop = false;
        _musicSourceB.loop = false;

        _musicSourceA.outputAudioMixerGroup = musicGroup;
        _musicSourceB.outputAudioMixerGroup = musicGroup;

        _activeMusicSource = _musicSourceA;
    }

    public void SetStormMusicActive(bool isStorm)
    {
        // Repeating the current state is ignored, so the music does not restart.
        if (_isStormActive == isStorm) return; 
        
        _isStormActive = isStorm;
        // Switches to the other playlist right away, cross-fading out of the track that is playing
        // now.
        PlayNextMusicTrack(); 
    }

    private void PlayNextMusicTrack()
    {
        AudioClip nextClip = null;

        if (_isStormActive)
        {
            if (stormPlaylists == null || stormPlaylists.Length == 0) return;
            // The cursor wraps around: with 3 clips it goes 0, 1, 2, 0. Each playlist keeps its
            // own cursor, so going back to a playlist continues after the last clip it played.
            _currentStormIndex = (_currentStormIndex + 1) % stormPlaylists.Length;
            nextClip = stormPlaylists[_currentStormIndex];
        }
        else
        {
            if (normalPlaylists == null || normalPlaylists.Length == 0) return;
            _currentNormalIndex = (_currentNormalIndex + 1) % normalPlaylists.Length;
            nextClip = normalPlaylists[_currentNormalIndex];
        }

        if (nextClip != null)
        {
            CrossfadeTo(nextClip);
        }
    }

    private void CrossfadeTo(AudioClip newClip)
    {
        // Starting a new fade cancels a fade that is still running; the new fade then starts from
        // the volumes that fade left behind.
        if (_musicTransitionCoroutine != null)
            StopCoroutine(_musicTransitionCoroutine);

        // The source that is not active becomes the new one. _activeMusicSource is switched before
        // the fade starts, so the check in Update already refers to the new track.
        AudioSource newSource = _activeMusicSource == _musicSourceA ? _musicSourceB : _musicSourceA;
        AudioSource oldSource = _activeMusicSource;

        _activeMusicSource = newSource;
        _musicTransitionCoroutine = StartCoroutine(MusicCrossfade(oldSource, newSource, newClip));
    }

    private IEnumerator MusicCrossfade(AudioSource oldSource, AudioSource newSource, AudioClip newClip)
    {
        newSource.clip = newClip;
        newSource.volume = 0f;
        newSource.Play();

        float time = 0f;
        // The old source fades from whatever volume it has now, which may be less than
        // maxMusicVolume if an earlier fade was cut short.
        float startOldVolume = oldSource.volume;

        while (time < musicCrossfadeDuration)
        {
            // Unscaled time keeps the fade moving even when timeScale is 0. With a 2 s duration
            // and 0.5 s elapsed, t is 0.25 and the new source is at 0.15 of a 0.6 maximum.
            time += Time.unscaledDeltaTime; 
            float t = time / musicCrossfadeDuration;
            
            oldSource.volume = Mathf.Lerp(startOldVolume, 0f, t);
            newSource.volume = Mathf.Lerp(0f, maxMusicVolume, t);
            
            yield return null;
        }

        // Exact end values are set here because the last step can overshoot t = 1. With a zero
        // duration the loop is skipped and the volumes simply jump.
        oldSource.volume = 0f;
        oldSource.Stop();
        newSource.volume = maxMusicVolume;

        _musicTransitionCoroutine = null;
    }
    
    public void SetPauseAudio(bool isPaused)
    {
        // -80 dB is the mixer floor and acts as silence; the level before the pause is kept to
        // restore it, and a call that does not change the pause changes nothing.
        if (isPaused == _isSFXPaused) return;
        _isSFXPaused = isPaused;
        if (isPaused) mainMixer.GetFloat(SFX_VOLUME_PARAM, out _normalSFXVolume);
        float targetDb = isPaused ? -80f : _normalSFXVolume;
        mainMixer.SetFloat(SFX_VOLUME_PARAM, targetDb);
    }
    
    /// <summary>
    /// Returns null if the type has no setting or no clips. Otherwise it returns a looping source
    /// that is already configured but not yet playing; the caller frees it for reuse by
    /// deactivating its GameObject.
    /// </summary>
    public AudioSource RegisterRoomSound(RoomType type, Vector3 anchorPosition)
    {
        if (!_roomSoundsDict.ContainsKey(type)) return null;
        AudioData data = _roomSoundsDict[type];
        
        if (data.clips == null || data.clips.Length == 0) return null;
        
        // Reuses the first pooled source whose object is inactive; a new one is created only when
        // none is free.
        AudioSource source = _activeRoomSources.Find(s => !s.gameObject.activeSelf);
        
        if (source == null)
        {
            GameObject audioObj = new GameObject($"LoopingAudio_{type}");
            audioObj.transform.SetParent(this.transform);
            source = audioObj.AddComponent<AudioSource>();
            _activeRoomSources.Add(source);
        }
        
        source.gameObject.name = $"LoopingAudio_{type}";
        source.gameObject.SetActive(true); 
        
        // The anchor is moved to the centre of the room. For a 12×8 room at (0, 0) the source is
        // placed at (6, 4).
        Vector3 calculatedAnchor = anchorPosition;
        if (_roomSizesDict.ContainsKey(type))
        {
            Vector2 size = _roomSizesDict[type];
            calculatedAnchor.x += size.x / 2f;
            calculatedAnchor.y += size.y / 2f;
        }
        
        source.transform.position = calculatedAnchor;
        source.spatialBlend = 2.0f; 
        source.loop = true;
        // With linear rolloff the sound plays at full volume within 5 units and fades to silence
        // at 40.
        source.rolloffMode = AudioRolloffMode.Linear; 
        source.minDistance = 5f;  
        source.maxDistance = 40f; 
        // Room loops keep playing while AudioListener.pause is set.
        source.ignoreListenerPause = true; 
        
        source.clip = data.clips[Random.Range(0, data.clips.Length)];
        source.volume = data.volume;
        source.pitch = Random.Range(data.pitchMin, data.pitchMax);
        // A sound uses its own mixer group if it has one, and the shared SFX group otherwise.
        source.outputAudioMixerGroup = data.mixerGroup != null ? data.mixerGroup : sfxGroup;

        return source;
    }
    
    public void PlayUI_ClickNormal() => PlayShort2D(buttonClickNormal);
    public void PlayUI_ClickSpeed() => PlayShort2D(buttonClickSpeed);
    public void PlayUI_DragStart() => PlayShort2D(pioneerDragStart);
    public void PlayUI_DropOnRoom() => PlayShort2D(pioneerDropOnRoom);

    public void PlayBuild_Room() => PlayShort2D(roomBuild);
    public void PlayBuild_Demolish() => PlayShort2D(roomDemolish);
    public void PlayBuild_Upgrade() => PlayShort2D(roomUpgrade);

    public void PlayEvent_NewDay() => PlayShort2D(newDayStart);
    public void PlayEvent_SolarStorm(bool isStarting) => PlayShort2D(isStarting ? solarStormStart : solarStormEnd);
    public void PlayEvent_CrisisWarning() => PlayShort2D(crisisWarning);
    public void PlayEvent_TaskSuccess() => PlayShort2D(taskSuccess);

    public void PlayExpedition_Return() => PlayShort2D(expeditionReturn);
    public void PlayExpedition_Death() => PlayShort2D(expeditionDeath);

    private void PlayShort2D(AudioData data)
    {
        // Sound data with no clips is silently skipped, as are unassigned entries.
        if (data.clips == null || data.clips.Length == 0) return;

        // Each one-shot gets its own object, destroyed 0.1 s after the clip has played at its pitch.
        GameObject audioObj = new GameObject("TempAudio");
        AudioSource source = audioObj.AddComponent<AudioSource>();

        source.spatialBlend = 0f; 
        source.clip = data.clips[Random.Range(0, data.clips.Length)];
        source.volume = data.volume;
        source.pitch = Random.Range(data.pitchMin, data.pitchMax);
        source.outputAudioMixerGroup = data.mixerGroup != null ? data.mixerGroup : sfxGroup;

        source.Play();

        // Lowering the pitch lengthens playback. A 2 s clip at pitch 0.8 lasts 2.5 s, so the
        // object is destroyed after 2.6 s.
        Destroy(audioObj, source.clip.length / source.pitch + 0.1f);
    }
    
    public void PlayGameVictory()
    {
        PlayShort2D(gameVictory);
    }

    public void PlayGameOver()
    {
        PlayShort2D(gameOver);
        
        if (_activeMusicSource != null)
        {
            // The music source is stopped directly, and the manager is disabled so that Update does
            // not start the next track.
            _activeMusicSource.Stop();
            enabled = false;
        }
    }
}
