using UnityEngine;

public class RoomAudioEmitter : MonoBehaviour
{
    [SerializeField] private RoomType roomType;
    private AudioSource _activeSource;
    private Camera _mainCamera;
    
    private float _baseVolume;
    private bool _isWorkerPresent; // Flag to track if a pioneer is assigned/moving

    private void Start()
    {
        _mainCamera = Camera.main;

        // Registration happens once here; the returned source is owned by this emitter and is
        // stopped and deactivated in OnDestroy.
        _activeSource = AudioManager.Instance.RegisterRoomSound(roomType, transform.position);

        if (_activeSource != null)
        {
            // The inspector volume is kept as the ceiling for zoom scaling, and the source starts
            // muted until Update sets a level.
            _baseVolume = _activeSource.volume;
            _activeSource.volume = 0f;
            _activeSource.Stop(); // Keep silent at start
        }

        // AUTO-WORKER DETECTION: If this room type is fully automated (no pioneer assignment needed)
        if (roomType == RoomType.Hub || 
            roomType == RoomType.SolarPanel || 
            roomType == RoomType.HydroponicGreenhouse || 
            roomType == RoomType.IceGenerator ||
            roomType == RoomType.StoryArtifactCore ||
            roomType == RoomType.ReconHeadquarters)
        {
            // Automated rooms count as always staffed, so they never need a SetRoomAudioActive
            // call to start sounding.
            _isWorkerPresent = true;
            if (_activeSource != null)
            {
                _activeSource.Play();
            }
        }
    }
    // This method can be invoked by other scripts when a pioneer is sent or withdrawn
    public void SetRoomAudioActive(bool isActive)
    {
        _isWorkerPresent = isActive;
        
        // The flag is stored even without a source, so the call order relative to Start does not
        // matter for the flag.
        if (_activeSource == null) return;

        if (_isWorkerPresent)
        {
            if (!_activeSource.isPlaying)
            {
                _activeSource.Play();
            }
        }
        else
        {
            _activeSource.Stop(); // Immediate silence if no one is operating
        }
    }

    private void Update()
    {
        // Break if there is no audio source or no active worker in this room
        if (_activeSource == null || !_isWorkerPresent) return;

        // Only orthographic size is read, so zoom must be done by changing it rather than by
        // moving a perspective camera.
        float currentZoom = _mainCamera.orthographicSize;

        // --- OPTIMIZATION: AUTO-ENABLING/DISABLING AUDIO BY CAMERA VIEW ---
        // If camera is outside, MUTE IT COMPLETELY (saving CPU cycles)
        if (currentZoom >= 10f)
        {
            // At 10 or more the sound is stopped, not just set to zero volume; the 10 here must
            // match the InverseLerp start below.
            if (_activeSource.isPlaying) 
            {
                _activeSource.Stop();
            }
            return;
        }
        else
        {
            // Auto-resume playback when user scrolls back in
            if (!_activeSource.isPlaying) 
            {
                // Example: size 7.5 gives a factor of 0.5, so half the base volume; 5 or below
                // clamps to full volume.
                _activeSource.Play();
            }
        }

        // Volume factor from 0 to 1 (linearly lerping for camera ultra-close proximity)
        float distanceFactor = Mathf.InverseLerp(10f, 5f, currentZoom);
        
        // Proportionally scale final volume according to camera zoom
        _activeSource.volume = _baseVolume * distanceFactor;                              
    }
    private void OnDestroy()
    {
        if (_activeSource != null)
        {
            _activeSource.Stop();
            // The source is deactivated rather than destroyed because this object does not own the
            // GameObject it sits on.
            _activeSource.gameObject.SetActive(false);
        }
    }
}
