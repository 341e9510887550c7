using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUDTimeUI : MonoBehaviour
{
    [Header("Calendar HUD")]
    [SerializeField] private TextMeshProUGUI dayCountText;       // День 1, День 2...
    [SerializeField] private TextMeshProUGUI digitalTimeText;    // 08:00
    [Header("Round Clock HUD")]
    [SerializeField] private RectTransform clockHourHandRect;    // Поворачивающаяся стрелка
    [Header("Speed Control Panel")]
    [SerializeField] private Toggle pauseToggle;                 // Пауза (0x)
    [SerializeField] private Toggle normalSpeedToggle;           // Обычная скорость (1x)
    [SerializeField] private Toggle doubleSpeedToggle;           // Двойная скорость (2x)
    [SerializeField] private Toggle tripleSpeedToggle;           // Тройная скорость (3x)

    /// <summary>
    /// Subscribing in OnEnable and removing in OnDisable keeps static events from calling into a
    /// disabled or destroyed HUD.
    /// </summary>
    private void OnEnable()
    {
        // Подключаемся к событиям смены дня и обновления тиков времени
        DayManager.OnDayChanged += RefreshCalendarUI;
        DayManager.OnTimeUpdated += UpdateClockVisuals;
    }

    private void OnDisable()
    {
        DayManager.OnDayChanged -= RefreshCalendarUI;
        DayManager.OnTimeUpdated -= UpdateClockVisuals;
    }

    private void Start()
    {
        // Первичная инициализация текстов и часовой стрелки
        RefreshCalendarUI();
        InitializeSpeedPanelListeners();
    }

    /// <summary>
    /// Обновляет текстовое отображение календаря.
    /// </summary>
    private void RefreshCalendarUI()
    {
        // Guarded because Start may run before DayManager has set its instance.
        if (dayCountText != null && DayManager.Instance != null)
        {
            dayCountText.text = $"{DayManager.Instance.DayCount}";
        }
    }

    /// <summary>
    /// Обновляет поворот стрелки и цифровое время в реальном времени.
    /// </summary>
    private void UpdateClockVisuals(float dayProgress)
    {
        // The angle comes from the event argument, but the digital text reads hours and minutes
        // from the instance, so both must describe the same moment.
        if (DayManager.Instance == null) return;

        // 1. Поворот аналоговой стрелки
        if (clockHourHandRect != null)
        {
            // Вычисляем угол. 1 полный день (dayProgress 0->1) = 360 градусов.
            float targetAngle = -dayProgress * 360f;
            
            // Применяем поворот по оси Z в локальных координатах Canvas (UI)
            clockHourHandRect.localRotation = Quaternion.Euler(0f, 0f, targetAngle);
        }

        // 2. Обновление цифрового времени 24ч (08:15, 17:00)
        if (digitalTimeText != null)
        {
            // Flooring truncates, so 8.99 hours shows as 08, and D2 pads to two digits, for
            // example 8 and 5 give 08:05.
            int hours = Mathf.FloorToInt(DayManager.Instance.CurrentHour);
            int minutes = Mathf.FloorToInt(DayManager.Instance.CurrentMinute);
            
            digitalTimeText.text = string.Format("{0:D2}:{1:D2}", hours, minutes);
        }
    }

    /// <summary>
    /// Навешивает программные обработчики на переключатели скорости времени.
    /// </summary>
    private void InitializeSpeedPanelListeners()
    {
        // Each listener reacts only when its toggle turns on, so turning one off in a toggle group
        // does not send a second speed change.
        if (pauseToggle != null)
        {
            pauseToggle.onValueChanged.AddListener((isOn) => {
                if (isOn) DayManager.Instance.SetTimeSpeed(0); // 0x - Пауза
            });
        }

        if (normalSpeedToggle != null)
        {
            normalSpeedToggle.onValueChanged.AddListener((isOn) => {
                if (isOn) DayManager.Instance.SetTimeSpeed(1); // 1x - Обычная скорость
            });
        }

        if (doubleSpeedToggle != null)
        {
            doubleSpeedToggle.onValueChanged.AddListener((isOn) => {
                if (isOn) DayManager.Instance.SetTimeSpeed(2); // 2x - Ускорение
            });
        }

        if (tripleSpeedToggle != null)
        {
            tripleSpeedToggle.onValueChanged.AddListener((isOn) => {
                if (isOn) DayManager.Instance.SetTimeSpeed(3); // 3x - Максимальное ускорение
            });
        }

        // По умолчанию отмечаем обычную скорость активной
        if (normalSpeedToggle != null)
        {
            // Set after the listeners are attached so that it fires the normal-speed listener and
            // sets speed 1 at startup.
            normalSpeedToggle.isOn = true;
        }
    }
}
