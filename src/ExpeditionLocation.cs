/*
 * Runs one map point. It becomes visible from a set day of the current cycle, and a label shows
 * its name, whether it is cleared, and an estimated travel time in days. It pulses while a squad
 * stands on it uncleared and the player has not yet opened it. A press either opens the location
 * window, refuses while a squad is still on the way, or sends the first squad that any
 * headquarters will release. Squads report arrival and departure through OnSquadArrived, and that
 * drives PresentSquad, the label and the pulse. Awake must cache the base scale before Update or
 * ResetLocationForNewCycle use it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LocationInventory), typeof(CanvasGroup))]
public class ExpeditionLocation : MonoBehaviour
{
    /// <summary>
    /// With no data assigned, discovery checks return early, the label is left unchanged and the
    /// travel estimate is zero.
    /// </summary>
    public ExpeditionLocationData data;
    /// <summary>
    /// The main base skips discovery and cycle reset, keeps a fixed label and always opens its
    /// window when pressed, unless it is hidden or a storm is active.
    /// </summary>
    public bool IsMainBase;

    [Tooltip("В какой день текущего цикла эта точка должна появиться на карте")]
    public int dayOfDiscovery = 1;

    [Header("UI Label Over Head")]
    [SerializeField] private TextMeshProUGUI locationNameText;

    [Header("Pulse Animation Settings")]
    [SerializeField] private float pulseSpeed = 5f;
    [SerializeField] private float pulseAmplitude = 0.15f; // Насколько сильно увеличивать в процессе пульсации
    [SerializeField] private float dampingSpeed = 4f; // Скорость затухания (перехода обратно к нормальному виду)

    public ExpeditionSquad PresentSquad { get; private set; }
    public LocationInventory Inventory { get; private set; }
    public bool IsCleared { get; private set; }

    [HideInInspector] public string clearedOutcomeText;
    private Vector3 originalScale;
    /// <summary>
    /// Only ever moves toward 0 or 1, so it stays in that range and fades the pulse in and out
    /// instead of snapping.
    /// </summary>
    private float pulseWeight; // Динамический вес пульса (от 0 до 1)
    /// <summary>
    /// Set when the player opens a location that has an uncleared squad on it, which stops the
    /// pulse until that squad leaves or a new cycle starts.
    /// </summary>
    private bool isTargetedForInteraction;

    private CanvasGroup canvasGroup;

    private void Awake()
    {
        Inventory = GetComponent<LocationInventory>();
        canvasGroup = GetComponent<CanvasGroup>();
        // Every scale change in Update and in the reset is an offset from this value, so it must
        // be read before any pulse runs.
        originalScale = transform.localScale; // Запоминаем базовый локальный скейл в мире 2D
    }

    private void Start()
    {
        UpdateLocationLabel();
    }

    public void EvaluateDiscoveryStatus()
    {
        // The main base is skipped, so its CanvasGroup keeps whatever state the scene gives it.
        if (IsMainBase || data == null || DayManager.Instance == null || canvasGroup == null) return;

        // Example: with dayOfDiscovery 3, the point is hidden on day 2 and shown from day 3
        // onward.
        bool isCurrentlyVisible = (DayManager.Instance.CurrentDayInCycle >= dayOfDiscovery);
        bool isStormActive = (DayManager.Instance.CurrentWeather == WeatherState.SolarStorm);

        // Обновляем видимость через CanvasGroup
        canvasGroup.alpha = isCurrentlyVisible ? 1f : 0f;
        // During a solar storm the point stays visible but takes no clicks.
        canvasGroup.blocksRaycasts = isCurrentlyVisible && !isStormActive;
        canvasGroup.interactable = isCurrentlyVisible && !isStormActive;

        if (locationNameText != null)
        {
            locationNameText.gameObject.SetActive(isCurrentlyVisible);
        }

        if (isCurrentlyVisible)
        {
            UpdateLocationLabel();
        }
    }

    /// <summary>
    /// Hides every non-base point again, so it only reappears through EvaluateDiscoveryStatus.
    /// PresentSquad and the inventory are left as they are.
    /// </summary>
    public void ResetLocationForNewCycle()
    {
        if (IsMainBase) return;

        IsCleared = false;
        clearedOutcomeText = string.Empty;
        isTargetedForInteraction = false;
        // The map button disabled when the squad was sent home works again.
        if (TryGetComponent<Button>(out var mapButton)) mapButton.interactable = true;

        // Сбрасываем локальный скейл к исходному
        transform.localScale = originalScale;
        // The pulse starts again from zero instead of continuing mid-wave.
        pulseWeight = 0f;

        if (canvasGroup != null)
        {
            canvasGroup.alpha = 0f;
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
        }
    }

    private void Update()
    {
        // The label is rebuilt every frame while visible, so the travel estimate follows whichever
        // squad is currently idle at base.
        if (canvasGroup != null && canvasGroup.alpha > 0f)
        {
            UpdateLocationLabel();
        }

        // Pulses only while a squad is present, the point is not cleared, and the player has not
        // yet opened it.
        bool shouldBeTargetedForPulse = (PresentSquad != null && !IsCleared && !isTargetedForInteraction);
        float targetWeight = shouldBeTargetedForPulse ? 1f : 0f;

        // Плавное нарастание и затухание веса пульсации
        pulseWeight = Mathf.MoveTowards(pulseWeight, targetWeight, dampingSpeed * Time.deltaTime);

        if (pulseWeight > 0)
        {
            // Вычисляем синусоиду и масштабируем её на текущий вес (pulseWeight)
            float scaleChange = Mathf.Sin(Time.time * pulseSpeed) * pulseAmplitude * pulseWeight;
            transform.localScale = originalScale + new Vector3(scaleChange, scaleChange, 0);
        }
        else
        {
            // Writes the scale only when it differs, instead of on every idle frame.
            if (transform.localScale != originalScale)
            {
                transform.localScale = originalScale;
            }
        }
    }

    /// <summary>
    /// A null squad means the squad left, so targeting is cleared and the next arriving squad will
    /// pulse again.
    /// </summary>
    public void OnSquadArrived(ExpeditionSquad squad)
    {
        PresentSquad = squad;
        if (squad == null) isTargetedForInteraction = false;
    }

    /// <summary>
    /// PresentSquad is kept; the pulse stops because Update checks IsCleared.
    /// </summary>
    public void ClearLocation(string finalOutcomeText)
    {
        IsCleared = true;
        this.clearedOutcomeText = finalOutcomeText;
    }

    /// <summary>
    /// Вычисляет ожидаемое время пути в днях с учетом скорости первого отряда, стоящего на базе, или стандартной скорости.
    /// </summary>
    private float CalculateTravelDurationInDays()
    {
        // The multiplier comes from the first idle-at-base squad in activeSquads order, or is 1 if
        // there is none. Example: base 30 s with a scout and one regular pioneer (multiplier 3)
        // gives 10 s, then converted to game days.
        if (data == null) return 0f;

        float baseTimeInSeconds = data.baseTravelDuration;
        float speedMultiplier = 1.0f;

        // Ищем отряд, который ожидает на базе
        if (ExpeditionManager.Instance != null)
        {
            foreach (var squad in ExpeditionManager.Instance.activeSquads)
            {
                if (squad.CurrentState == SquadState.IdleAtBase)
                {
                    speedMultiplier = squad.CalculateSquadSpeedMultiplier();
                    break;
                }
            }
        }

        float finalSeconds = baseTimeInSeconds / speedMultiplier;

        // Выполняем приведение из секунд в игровые дни (деля на длину обычного 24-часового дня)
        return finalSeconds / DayManager.DayDuration;
    }

    /// <summary>
    /// Matches squads whose TargetLocation is this point, which squads clear on arrival, so this
    /// only catches squads still on the way.
    /// </summary>
    private bool IsAnySquadTravelingHere()
    {
        if (ExpeditionManager.Instance == null) return false;

        foreach (var squad in ExpeditionManager.Instance.activeSquads)
        {
            if (squad.TargetLocation == this)
            {
                return true;
            }
        }

        return false;
    }

    public void UpdateLocationLabel()
    {
        if (locationNameText == null) return;

        // The base label is fixed and never gets the storm suffix.
        if (IsMainBase)
        {
            locationNameText.text = "Главная База";
            return;
        }

        if (data != null)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Precedence: cleared first, then a squad on the way or present (name only), otherwise
            // the name with the estimated days.
            if (IsCleared)
            {
                sb.Append(data.locationName + " (зачищено)");
            }
            else if (IsAnySquadTravelingHere() || PresentSquad != null)
            {
                sb.Append(data.locationName);
            }
            else
            {
                // Вычисляем динамическое время в днях
                float travelDays = CalculateTravelDurationInDays();
                sb.Append($"{data.locationName} ({travelDays:F1} дн.)");
            }

            // The storm suffix is added in every non-base case, using a TextMeshPro rich-text
            // color tag.
            if (DayManager.Instance != null && DayManager.Instance.CurrentWeather == WeatherState.SolarStorm)
            {
                sb.Append(" <color=red>(Солнечная буря!)</color>");
            }

            locationNameText.text = sb.ToString();
        }
    }

    public void OnLocationPressed()
    {
        if (canvasGroup != null)
        {
            // These checks run only when a CanvasGroup exists: a hidden point or an active storm
            // ignores the press.
            if (canvasGroup.alpha <= 0f) return;
            if (DayManager.Instance.CurrentWeather == WeatherState.SolarStorm) return;
        }

        if (IsMainBase)
        {
            ExpeditionMapUI.Instance.OpenLocationWindow(this);
            return;
        }

        // A squad still on the way and none present yet: only a log message.
        if (IsAnySquadTravelingHere() && PresentSquad == null)
        {
            Debug.Log($"Отряд еще в пути к {data?.locationName}.");
            return;
        }

        // A present squad or a cleared point opens the window; only the uncleared-with-squad case
        // marks it targeted, which stops the pulse.
        if (PresentSquad != null || IsCleared)
        {
            if (PresentSquad != null && !this.IsCleared)
            {
                isTargetedForInteraction = true;
            }

            ExpeditionMapUI.Instance.OpenLocationWindow(this);
            return;
        }

        // Otherwise tries each headquarters in no set order and stops at the first one that sends
        // a squad here.
        Room_IntelligenceHeadquarters[] allHQs = FindObjectsByType<Room_IntelligenceHeadquarters>(FindObjectsSortMode.None);
        bool squadSent = false;

        foreach (var hq in allHQs)
        {
            if (ExpeditionManager.Instance.TrySendSquadFromHQ(hq, this))
            {
                Debug.Log($"[Карта] Свободный отряд из штаба {hq.DisplayName} успешно отправлен в путь!");
                squadSent = true;
                break;
            }
        }

        if (!squadSent)
        {
            Debug.LogWarning("[Карта] Не найдено ни одного свободного отряда на базе для отправки.");
        }
    }
}
