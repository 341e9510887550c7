using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System;

/// <summary>
/// УНИВЕРСАЛЬНЫЙ КОМПОНЕНТ ПОКАЗА РЕСУРСА: Прицепляется к любой ячейке для отображения ресурса.
/// Самонастраивается через базу ресурсов и несет глобальный тултип с ЭКОНОМИКОЙ базы.
/// </summary>
public class ResourceUIElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Resource Setting")]
    [SerializeField] private ResourceType trackedType;

    [Header("UI Component Links")]
    [SerializeField] private Image iconImage;
    [SerializeField] private TMP_Text countText;
    [SerializeField] private TMP_Text nameText;

    // Ссылка на паспортные данные текущего настроенного ресурса
    private ResourceData resourcePassport;

    // Тип ресурса, который отслеживает эта ячейка
    public ResourceType TrackedType => trackedType;

    /// <summary>
    /// Настраивает статичный внешний вид.
    /// </summary>
    public void SetupVisuals(ResourceData data)
    {
        // A null asset leaves the previous visuals and passport unchanged; the tooltip then falls
        // back to the enum name.
        if (data == null) return;

        resourcePassport = data;

        if (iconImage != null)
        {
            iconImage.sprite = data.Icon;
        }

        // Если в префабе есть текстовое поле для названия, заполняем его
        if (nameText != null)
        {
            nameText.text = data.DisplayName;
        }
    }

    /// <summary>
    /// Обновляет только динамическую цифру.
    /// </summary>
    public void UpdateCount(int newAmount)
    {
        if (countText != null)
        {
            countText.text = newAmount.ToString();
        }
    }

    // =======================================================
    // ИНТЕГРАЦИЯ С ГЛОБАЛЬНЫМ ТУЛТИПОМ В КЭНВАСЕ
    // =======================================================

    // --- ИНТЕРФЕЙС ДЛЯ ДИНАМИЧЕСКОГО ОБНОВЛЕНИЯ БАЛАНСА ЭКОНОМИКИ ---
    private bool isMouseHovering = false;
    private float uiUpdateTimer = 0f;

    // Интервал обновления чисел тултипа (0.4 секунды — идеально)
    [SerializeField] private float uiUpdateInterval = 0.4f;


    /// <summary>
    /// Обработчик, автоматически вызываемый Unity в контейнере UI при наведении курсора.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (TooltipUI.Instance == null || MainBaseInventory.Instance == null) return;

        isMouseHovering = true;
        // The tooltip is shown at once, then Update refreshes it each interval while the pointer
        // stays.
        uiUpdateTimer = 0f; // Сбрасываем таймер для мгновенной отрисовки

        // Сразу формируем и показываем пакет данных
        TooltipUI.Instance.Show(BuildTooltipText());
    }

    private void Update()
    {
        // Если мышь наведена на окно — каждые 0.4с обновляем выплывающую плашку
        if (isMouseHovering && TooltipUI.Instance != null && MainBaseInventory.Instance != null)
        {
            uiUpdateTimer += Time.deltaTime;
            if (uiUpdateTimer >= uiUpdateInterval)
            {
                TooltipUI.Instance.Show(BuildTooltipText());
                uiUpdateTimer = 0f;
            }
        }
    }

    /// <summary>
    /// Собирает циферки прямо из инвентаря главной базы и возвращает текст для глобального тултипа.
    /// Может вызываться как при входе в компонент, так и в динамическом апдейте.
    /// </summary>
    private string BuildTooltipText()
    {
        MainBaseInventory inv = MainBaseInventory.Instance;
        // Returns placeholder text until both singletons exist.
        if (inv == null || DayManager.Instance == null) return "Загрузка данных...";

        // 1. Извлекаем паспортные данные ресурса (если есть ассет)
        string displayName = resourcePassport != null ? resourcePassport.DisplayName : trackedType.ToString();

        // Преобразуем цвет ассета в HTML-код для TextMeshPro
        string colorHex = resourcePassport != null ? ColorUtility.ToHtmlStringRGB(resourcePassport.DisplayColor) : "FFFFFF";

        string rawFlavor = resourcePassport != null ? resourcePassport.Description : string.Empty;

        // 2. Считаем реальные показатели склада через агрегат-методы фасада
        int totalStock = inv.GetResourceCount(trackedType);
        int dailyProduced = inv.GetTotalProductionPerDay(trackedType);
        int dailyConsumed = inv.GetTotalConsumptionPerDay(trackedType);

        // --- ЗАЩИТА ОТ БАГА С ПОТРЕБЛЕНИЕМ ЕДЫ И ЛЬДА В ГЛОБАЛЬНЫЙ ЭКОНОМИЧЕСКИЙ ДЕНЬ ---
        if (dailyConsumed <= 0 && Room_Hub.TickDuration > 0f)
        {
            float globalDayCycles = DayManager.DayDuration / Room_Hub.TickDuration;
            string cleanName = displayName.Trim().ToLower();

            // А. Для еды: Считаем общее потребление ВСЕХ пионеров в игре
            if (cleanName == "провиант" || cleanName == "еда" || trackedType == ResourceType.Food)
            {
                if (GameManager.Instance != null)
                {
                    int totalBasePionCount = GameManager.Instance.GetTotalBasePioneersCount();
                    // Rounded up, so any fractional upkeep counts as one whole unit.
                    dailyConsumed = Mathf.CeilToInt(totalBasePionCount * Room_Hub.FoodPerPioneer * globalDayCycles);
                }
            }
            // Б. Для льда: Потребляет Палаточный хаб в содержание узла (без штрафов производительности)
            else if (cleanName == "лед" || cleanName == "лёд" || trackedType == ResourceType.Ice)
            {
                dailyConsumed = Mathf.CeilToInt(Room_Hub.BaseIcePerTick * globalDayCycles);
            }
        }
        // ------------------------------------------------------------------------------------
        int balance = dailyProduced - dailyConsumed;

        // 3. Формируем Rich Text окно
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        // Заголовок в палитре самого ресурса
        sb.AppendLine($"<color=#{colorHex}><b>{displayName}</b></color>");
        sb.AppendLine();

        // Дополнительная информация об общем скопленном запасе на складе
        sb.AppendLine($"На складе: <b>{totalStock}</b>");
        sb.AppendLine($"<size=85%><color=grey>Период расчета: глобальный день ({DayManager.DayDuration} сек)</color></size>");
        sb.AppendLine();

        // Отчет о расходе и доходе
        sb.AppendLine($"<b>Экономика за день:</b>");
        sb.AppendLine($"  Производство: <color=#6BCB77>+{dailyProduced}</color>");
        sb.AppendLine($"  Потребление:  <color=#FF6B6B>-{dailyConsumed}</color>");

        if (balance > 0)
        {
            sb.AppendLine($"  Баланс дня:   <color=#6BCB77><b>+{balance}</b></color> (рост)");
        }
        else if (balance < 0)
        {
            sb.AppendLine($"  Баланс дня:   <color=#FF6B6B><b>{balance}</b></color> (дефицит!)");
        }
        else
        {
            sb.AppendLine($"  Баланс дня:   <color=yellow><b>0</b></color> (стабильно)");
        }

        // Описание ресурса (светлым цветом, более мелким шрифтом)
        if (!string.IsNullOrEmpty(rawFlavor))
        {
            sb.AppendLine();
            sb.AppendLine($"<size=90%><color=#DDDDDD>{rawFlavor}</color></size>");
        }

        // 4. Возвращаем собранный текст тултипа
        return sb.ToString();
    }

    /// <summary>
    /// Обработчик, автоматически вызываемый Unity при уходе курсора.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        // Сбрасываем флаг наведения и скрываем тултип
        isMouseHovering = false;

        if (TooltipUI.Instance != null)
        {
            // The tooltip is shared by all cells, so hiding it clears whatever was showing, even
            // another cell's text.
            TooltipUI.Instance.Hide();
        }
    }

    /// <summary>
    /// Страховка: скрывает тултип при отключении UI-ячейки.
    /// </summary>
    private void OnDisable()
    {
        // Жестко сбрасываем флаг наведения
        isMouseHovering = false;

        // Отправляем глобальную команду на скрытие тултипа
        if (TooltipUI.Instance != null)
        {
            // Without this, a cell disabled under the pointer never gets an exit event and the
            // tooltip stays up.
            TooltipUI.Instance.Hide();
        }
    }
}
