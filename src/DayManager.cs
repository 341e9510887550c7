/*
 * Runs the in-game clock and the solar storm cycle. Each day lasts DayDuration seconds of scaled
 * time; when a day ends, DayCount goes up, the weather is checked against the day's position in
 * the cycle, and static events tell listeners about the cycle end, storm changes and the new day.
 * Cycle and storm lengths come from the story or survival settings, depending on GameManager's
 * mode. During a storm the global 2D light moves toward storm values each frame, the map
 * background is tinted, and every squad away from base is destroyed along with its pioneers.
 * SetTimeSpeed sets Unity's timeScale, which also slows or stops this clock.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DayManager : MonoBehaviour
{
    public static DayManager Instance;
    public const float DayDuration = 120f; 
    [Header("Core Time Settings")]
    public int DayCount = 1; 

    [Header("Режим: СЮЖЕТНЫЙ (Story Mode)")]
    [SerializeField] private int storyDaysInCycle = 15;
    [SerializeField] private int storyStormDurationDays = 2;

    [Header("Режим: ВЫЖИВАНИЕ (Survival Mode)")]
    [SerializeField] private int survivalDaysInCycle = 25;
    [SerializeField] private int survivalStormDurationDays = 4;

    public static Action OnDayChanged;
    public static Action OnCycleEnded;
    public static Action<WeatherState> OnWeatherChanged;
    public static Action OnStormStarted;
    public static Action OnStormEnded;
    public static Action<float> OnTimeUpdated;

    [Header("☀️ Визуальные эффекты Солнечной Бури")]
    [Tooltip("Ссылка на глобальный источник 2D света (Global Light 2D)")]
    [SerializeField] private UnityEngine.Rendering.Universal.Light2D globalBaseLight2D;
    [Header("Настройки яркости 2D света")]
    [SerializeField] private float normalLightIntensity = 1.0f;
    [SerializeField] private float stormLightIntensity = 1.8f; 
    
    [Header("🎨 Настройки ПЛАВНОГО ЦВЕТА 2D света")]
    [SerializeField] private Color normalLightColor = Color.white; 
    [Tooltip("Цвет глобального освещения во время солнечной бури")]
    [SerializeField] private Color stormLightColor = new Color(1.0f, 0.55f, 0.2f, 1f); 
    [Tooltip("Скорость плавного перехода цвета и яркости освещения")]
    [SerializeField] private float lightTransitionSpeed = 0.8f;

    [Header("Настройки цвета карты")]
    [Tooltip("Ссылка на фоновое изображение глобальной карты экспедиций")]
    [SerializeField] private Image globalMapBackgroundImage; 
    [SerializeField] private Color normalMapColor = Color.white;
    [SerializeField] private Color stormMapColor = new Color(1.0f, 0.4f, 0.4f, 1f);

    private float currentTime;
    private float lastGameSpeed = 1f;
    
    private float targetIntensity;
    private Color targetColor;

    void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public WeatherState CurrentWeather { get; private set; } = WeatherState.Normal;
    public bool IsStormActive => CurrentWeather == WeatherState.SolarStorm;
    /// <summary>
    /// Maps a 120 s day onto 24 hours: 60 s into the day is hour 12.
    /// </summary>
    public float CurrentHour => (currentTime / DayDuration) * 24f;
    /// <summary>
    /// Minutes come from the fraction of the hour: hour 12.5 gives minute 30.
    /// </summary>
    public float CurrentMinute => (CurrentHour % 1f) * 60f;
    public float LastGameSpeed => lastGameSpeed;

    /// <summary>
    /// Without a GameManager, the story values are used.
    /// </summary>
    public int DaysInCycle
    {
        get
        {
            if (GameManager.Instance != null && GameManager.Instance.currentButtonMode == GameMode.Survival)
            {
                return survivalDaysInCycle;
            }
            return storyDaysInCycle;
        }
    }

    public int StormDurationDays
    {
        get
        {
            if (GameManager.Instance != null && GameManager.Instance.currentButtonMode == GameMode.Survival)
            {
                return survivalStormDurationDays;
            }
            return storyStormDurationDays;
        }
    }

    /// <summary>
    /// 1-based day within the cycle. In a 15-day cycle, DayCount 15 gives 15 and DayCount 16 gives
    /// 1.
    /// </summary>
    public int CurrentDayInCycle => ((DayCount - 1) % DaysInCycle) + 1;

    void Start()
    {
        currentTime = 0f;
        if (globalBaseLight2D != null)
        {
            globalBaseLight2D.intensity = normalLightIntensity;
            globalBaseLight2D.color = normalLightColor;
        }
        
        targetIntensity = normalLightIntensity;
        targetColor = normalLightColor;
        
        // The initial check always runs either the storm start or the storm stop, so the lights,
        // map colour and listeners get a defined state even when no change is detected.
        EvaluateWeather(true);
    }

    void Update()
    {
        // Scaled time, so timeScale 0 freezes the day and 3 makes it pass three times as fast.
        currentTime += Time.deltaTime;
        OnTimeUpdated?.Invoke(currentTime / DayDuration);

        if (globalBaseLight2D != null)
        {
            // The light moves at most lightTransitionSpeed per second. Going from 1.0 to 1.8
            // intensity at 0.8 takes 1 s; each colour channel moves at the same rate on its own.
            globalBaseLight2D.intensity = Mathf.MoveTowards(
                globalBaseLight2D.intensity, targetIntensity, lightTransitionSpeed * Time.deltaTime);
                
            globalBaseLight2D.color = MoveColorTowards(
                globalBaseLight2D.color, targetColor, lightTransitionSpeed * Time.deltaTime);
        }

        if (currentTime >= DayDuration)
        {
            StartNextDay();
            // Time past DayDuration in the last frame is dropped, not carried into the new day.
            currentTime = 0f; 
        }
    }

    private void StartNextDay()
    {
        // OnCycleEnded fires on the last day of a cycle, before DayCount moves on. It comes before
        // the weather events and OnDayChanged.
        if (CurrentDayInCycle == DaysInCycle)
        {
            OnCycleEnded?.Invoke();
        }

        DayCount++;
        
        EvaluateWeather(false);
        
        Debug.Log($"[Time] Наступил новый день: {DayCount} (День в цикле: {CurrentDayInCycle}/{DaysInCycle})");
        
        OnDayChanged?.Invoke();
    }

    private void EvaluateWeather(bool isInitialCheck)
    {
        WeatherState previousWeather = CurrentWeather;

        // The storm covers the last StormDurationDays days of each cycle: days 14–15 of 15 in
        // story mode, and days 22–25 of 25 in survival mode.
        if (CurrentDayInCycle > (DaysInCycle - StormDurationDays))
        {
            CurrentWeather = WeatherState.SolarStorm;
            
            // Storm effects fire only on the day the weather turns, or on the initial check, not
            // again on later storm days.
            if (previousWeather != WeatherState.SolarStorm || isInitialCheck)
            {
                StartSolarStorm();
            }
        }
        else
        {
            CurrentWeather = WeatherState.Normal;
            if (previousWeather == WeatherState.SolarStorm || isInitialCheck)
            {
                StopSolarStorm();
            }
        }
    }

    private void StartSolarStorm()
    {
        Debug.LogWarning("[Катаклизм] Плавный переход в Солнечную бурю запущен!");
        
        targetIntensity = stormLightIntensity;
        targetColor = stormLightColor;

        if (globalMapBackgroundImage != null)
        {
            // Unlike the light, the map colour changes at once.
            globalMapBackgroundImage.color = stormMapColor;
        }
        
        // The purge runs before the storm events are raised.
        ExecuteExpeditionPurge();
        
        OnWeatherChanged?.Invoke(WeatherState.SolarStorm);
        OnStormStarted?.Invoke();
    }

    private void ExecuteExpeditionPurge()
    {
        if (ExpeditionManager.Instance == null || ExpeditionManager.Instance.activeSquads == null) return;

        bool squadWasDestroyed = false;

        // Goes backwards because squads are taken out of the list inside the loop.
        for (int i = ExpeditionManager.Instance.activeSquads.Count - 1; i >= 0; i--)
        {
            ExpeditionSquad squad = ExpeditionManager.Instance.activeSquads[i];
            if (squad == null) continue;

            // Only squads that are active and not idle at base are lost; squads at base survive
            // the storm.
            if (squad.gameObject != null && squad.gameObject.activeInHierarchy && squad.CurrentState != SquadState.IdleAtBase)
            {
                squadWasDestroyed = true;
                
                Debug.LogWarning($"[Буря] Отряд {squad.name} застигнут катаклизмом вне базы! Начинается деспавн.");

                if (squad.CurrentLocation != null)
                {
                    if (squad.CurrentLocation.TryGetComponent<Animator>(out var locAnim))
                    {
                        locAnim.SetBool("IsPulsing", false);
                        locAnim.Play("NormalState");
                    }
                    // The location's pulsing is turned off both through its Animator and through a
                    // message that needs no receiver, so a location with only one of these still
                    // stops.
                    squad.CurrentLocation.SendMessage("StopPulsing", SendMessageOptions.DontRequireReceiver);
                }

                if (squad.pioneersInSquad != null)
                {
                    for (int p = squad.pioneersInSquad.Count - 1; p >= 0; p--)
                    {
                        PioneerBase pioneer = squad.pioneersInSquad[p];
                        // A lost pioneer leaves the squad and then its room, so neither counts it.
                        squad.pioneersInSquad.RemoveAt(p);
                        if (pioneer != null && pioneer.gameObject != null)
                        {
                            if (pioneer.CurrentRoom != null) pioneer.CurrentRoom.RemovePioneer(pioneer);
                            Destroy(pioneer.gameObject);
                        }
                    }
                    // Clears any null entries that were skipped when pioneers were removed.
                    squad.pioneersInSquad.Clear();
                }

                Destroy(squad.gameObject);
                ExpeditionManager.Instance.activeSquads.Remove(squad);
            }
        }

        // Sends one notification no matter how many squads were lost.
        if (squadWasDestroyed && GameManager.Instance != null)
        {
            Debug.Log("[Буря] Отряды погибли. Отправка сигнала вызова окна нотификации в GameManager.");
            GameManager.Instance.TriggerExpeditionDeathNotification();
        }
    }

    private void StopSolarStorm()
    {
        Debug.Log("[Погода] Солнечная буря утихла. Возврат к нормальной атмосфере.");
        
        targetIntensity = normalLightIntensity;
        targetColor = normalLightColor;

        if (globalMapBackgroundImage != null)
        {
            globalMapBackgroundImage.color = normalMapColor;
        }

        OnWeatherChanged?.Invoke(WeatherState.Normal);
        OnStormEnded?.Invoke();
    }

    private Color MoveColorTowards(Color current, Color target, float maxDelta)
    {
        float r = Mathf.MoveTowards(current.r, target.r, maxDelta);
        float g = Mathf.MoveTowards(current.g, target.g, maxDelta);
        float b = Mathf.MoveTowards(current.b, target.b, maxDelta);
        float a = Mathf.MoveTowards(current.a, target.a, maxDelta);
        return new Color(r, g, b, a);
    }

    public void SetTimeSpeed(int speedMode)
    {
        switch (speedMode)
        {
            case 0:
                Time.timeScale = 0f;
                break;
            case 1:
                Time.timeScale = 1f;
                break;
            case 2:
                Time.timeScale = 2f;
                break;
            case 3:
                Time.timeScale = 3f;
                break;
            default:
                Time.timeScale = 1f;
                break;
        }

        // The argument is stored exactly as given, even when it falls through to the default
        // speed.
        lastGameSpeed = speedMode;
    }
}
