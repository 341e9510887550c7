/*
 * Tracks this session's win and loss conditions. It counts pioneers and rooms in the scene, runs
 * timed ice and food crises that the inventory starts through the Notify methods, and rebuilds a
 * rich-text objectives panel. DayManager events drive the outcome: each day change compares crisis
 * deadlines with the stock and may call TriggerGameOver, and the cycle end either shows the story
 * result or clears crises in Survival mode. The crisis fields are written by NotifyFoodDepleted
 * and NotifyIceDepleted and read by HandleDayChanged, AreAllObjectivesCompleted and
 * UpdateScreenObjectivesUI. The panel is redrawn every frame, and again at end of frame after grid
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Awake sets this for the first instance, and later duplicates destroy their GameObject.
    /// OnDestroy clears it only while it still points at this object.
    /// </summary>
    public static GameManager Instance { get; private set; }

    /// <summary>
    /// Событие, оповещающее подписчиков об обновлении данных о численности населения
    /// </summary>
    public static Action OnPioneerPopulationChanged;

    // =========================================================
    // НАСТРОЙКА ЦЕЛЕЙ ЧЕРЕЗ SCRIPTABLE OBJECTS (ИНСПЕКТОР)
    // =========================================================
    [Header("Game Mode Settings")]
    public GameMode currentButtonMode;

    /// <summary>
    /// These are the story building goals. Start empties the list in any mode other than Story.
    /// Each entry is matched against scene rooms by the exact runtime type of its building's room
    /// component.
    /// </summary>
    [Header("Настройка целей через ScriptableObjects")]
    [SerializeField] private List<ConstructionObjective> targetBuildings = new List<ConstructionObjective>();

    // =========================================================
    // СКВОЗНАЯ ИНВЕНТАРИЗАЦИЯ ОСТАВШИХСЯ ГОРОЖАН
    // =========================================================

    /// <summary>
    /// Собирает актуальную численность всех жителей в игре (жители комнат базы + все жители активных походов)
    /// </summary>
    public int GetTotalBasePioneersCount()
    {
        // 1. Считаем стандартных пионеров
        RoomBase[] allRooms = UnityEngine.Object.FindObjectsByType<RoomBase>(FindObjectsSortMode.None);
        int currentBaseOccupants = 0;
        foreach (var room in allRooms)
        {
            if (room != null)
            {
                // FindObjectsByType without an inactive option skips inactive objects, so only
                // active rooms add their CurrentOccupants.
                currentBaseOccupants += room.CurrentOccupants;
            }
        }

        // 2. ЕДИНЫЙ СКВОЗНОЙ ПОИСК ОТРЯДОВ: учитываем всех жителей из списка activeSquads
        if (ExpeditionManager.Instance != null && ExpeditionManager.Instance.activeSquads != null)
        {
            // Null squads and squads with no pioneer list add nothing instead of throwing; a squad's
            // pioneers still seated in their headquarters were counted with the rooms.
            foreach (ExpeditionSquad squad in ExpeditionManager.Instance.activeSquads)
            {
                if (squad != null && squad.pioneersInSquad != null)
                {
                    // For example, a squad of three with one pioneer still seated in a room adds
                    // 2.
                    currentBaseOccupants += squad.pioneersInSquad.FindAll(p => p != null && p.CurrentRoom == null).Count;
                }
            }
        }

        // The count comes from fresh scene scans on every call, and NotifyFoodDepleted scales the
        // food requirement by it.
        return currentBaseOccupants;
    }

    // =========================================================
    // ЖЕСТКАЯ ПРОВЕРКА ГЛОБАЛЬНЫХ ЦЕЛЕЙ (ТОЛЬКО ТИП КОНСТРУКЦИИ)
    // =========================================================
    private bool AreAllObjectivesCompleted()
    {
        // While either crisis is still unresolved, the story counts as failed whatever has been
        // built.
        if (iceCrisisActive || foodCrisisActive)
        {
            return false; // Кризис выживания не завершен
        }

        foreach (var objective in targetBuildings)
        {
            // Entries with no building data or no room component are skipped, so they never block
            // success.
            if (objective.buildingData == null || objective.buildingData.RoomComponent == null) continue;

            Type targetType = objective.buildingData.RoomComponent.GetType();
            // CountRoomsOfType compares types with ==, so rooms of a subclass of this type do not
            // count toward the goal.
            int currentCount = CountRoomsOfType(targetType);

            // With requiredCount 2 and one matching room, the method returns false at this entry.
            if (currentCount < objective.requiredCount)
            {
                return false; // Найдена незавершенная цель
            }
        }
        // This is also reached when the list is empty or every entry was skipped, so a story with
        // no valid goals and no crisis ends as a success.
        return true;
    }

    // =========================================================
    // КАСТОМИЗАЦИЯ ТЕКСТОВ: КОНЕЦ ИГРЫ И НАСТРОЙКИ
    // =========================================================
    [Header("UI Windows & Text Links")]
    [SerializeField] private GameObject victoryWindowObject;
    /// <summary>
    /// TriggerGameOver activates this window and writes into its first child TMP_Text.
    /// </summary>
    [SerializeField] private GameObject gameOverWindowObject;
    [Tooltip("Перетащите сюда ваш ГОТОВЫЙ объект окна, который открывается, когда отряд прибывает на точку!")]
    [SerializeField] private GameObject expeditionNotificationWindowObject;

    /// <summary>
    /// Receives goodEndingText or badEndingText when the cycle ends in Story mode.
    /// </summary>
    [SerializeField] private TMP_Text victoryResultTextMesh;
    /// <summary>
    /// Holds the whole panel text that UpdateScreenObjectivesUI rebuilds. If it is unassigned, that
    /// method builds nothing.
    /// </summary>
    [SerializeField] private TMP_Text screenObjectivesTextMesh;

    [Header("Настройки текстов финала (Сюжет)")]
    [TextArea(3, 5)]
    [SerializeField]
    private string goodEndingText = "Вы успешно подготовили базу к катаклизму. Все цели выполнены. Поселение выстояло!";
    [TextArea(3, 5)]
    [SerializeField]
    private string badEndingText = "Вы дожили до конца цикла, но не успели выполнить ключевые директивы. Буря поглотила неподготовленное поселение...";

    // =========================================================
    // КАСТОМИЗАЦИЯ ЦВЕТОВ ИНТЕРФЕЙСА
    // =========================================================
    [Header("🎨 Кастомизация цветов интерфейса целей")]
    [SerializeField] private Color titleColor = Color.white;
    /// <summary>
    /// These colors are turned into RGBA hex for TMP color tags on each panel rebuild.
    /// </summary>
    [SerializeField] private Color defaultObjectiveColor = Color.white;
    [SerializeField] private Color completedObjectiveColor = Color.green;
    [SerializeField] private Color crisisObjectiveColor = Color.red;
    [SerializeField] private Color timeHighlightColor = new Color(1f, 0.84f, 0f); // Золотой/Оранжевый

    [SerializeField] private Color gameOverPopupHeaderColor = Color.red;

    [Header("📝 Настройка текстов интерфейса задач")]
    [SerializeField] private string objectivesTitleText = "ГЛОБАЛЬНЫЕ ЦЕЛИ:";
    /// <summary>
    /// Shown outside SolarStorm weather, with whole days left until the storm.
    /// </summary>
    [SerializeField] private string stormObjectiveText = "Подготовиться к буре";
    /// <summary>
    /// Shown during SolarStorm, with fractional days left in the cycle.
    /// </summary>
    [SerializeField] private string surviveStormObjectiveText = "Пережить бурю";
    [SerializeField] private string buildObjectiveText = "Построить";
    [SerializeField] private string completedStatusText = "[ВЫПОЛНЕНО]";
    [SerializeField] private string timeDaysText = "дн.";
    [SerializeField] private string timeDeadlineText = "Срок:";
    
    [SerializeField] private string timeLeftText = "Осталось:";

    [Header("💀 Настройка текстов поражения (Game Over)")]
    [SerializeField] private string gameOverMainHeader = "ПОСЕЛЕНИЕ ПОГИБЛО";
    [SerializeField] private string gameOverScreenIndicator = "ПОРАЖЕНИЕ";
    [TextArea(2, 4)]
    [SerializeField] private string iceCrisisFailReason = "Вы не успели восстановить запасы Льда за отведенное время.";
    [TextArea(2, 4)]
    [SerializeField] private string foodCrisisFailReason = "Вы не успели восстановить запасы Провианта за отведенное время.";

    [Header("📢 Настройка нотификаций бури")]
    [Tooltip("Текст, который принудительно запишется в ваше готовое окно при трагедии")]
    [SerializeField] private string expeditionDeathNotificationText = "Ваши отряды погибли за пределами базы!";

    [Header("🎨 Настройка Кризисов Выживания")]
    [SerializeField] private int survivalDaysReserve = 3;
    /// <summary>
    /// Sets how many days pass before the stock is checked. With DayCount 4 and a value of 2, the
    /// deadline is day 6, and the check fires when DayCount reaches 7.
    /// </summary>
    [SerializeField] private int crisisDurationDays = 2;

    /// <summary>
    /// Each crisis has an active flag, an absolute DayCount deadline and the stock needed by then.
    /// The Notify methods set these; a passed check or the end of a Survival cycle clears the flag.
    /// </summary>
    private bool iceCrisisActive = false;
    private int iceCrisisTargetDay = -1;
    private int dynamicIceRequiredAmount;

    private bool foodCrisisActive = false;
    private int foodCrisisTargetDay = -1;
    private int dynamicFoodRequiredAmount;

    // =========================================================
    // ЖИЗНЕННЫЙ ЦИКЛ
    // =========================================================
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // A duplicate removes its whole GameObject and returns before it reads the session
            // mode.
            Destroy(gameObject);
            return;
        }

        // The mode is read here, before Start, because Start uses it to decide whether to clear
        // the story goals.
        currentButtonMode = GameSessionData.SelectedMode;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void OnEnable()
    {
        // The subscription lasts only while the object is enabled, because OnDisable removes it. A
        // disabled manager stops checking deadlines and ends no cycle.
        DayManager.OnDayChanged += HandleDayChanged;
        DayManager.OnCycleEnded += HandleCycleEnded;
    }

    private void OnDisable()
    {
        DayManager.OnDayChanged -= HandleDayChanged;
        DayManager.OnCycleEnded -= HandleCycleEnded;
    }

    private void Start()
    {
        // Non-story sessions drop every building goal, so the panel shows only storm and crisis
        // lines, and AreAllObjectivesCompleted checks crises alone.
        if (currentButtonMode != GameMode.Story)
        {
            // Очищаем цели Сюжетного режима для Выживания
            targetBuildings.Clear();
        }

        // Draws the panel once before the first Update.
        UpdateScreenObjectivesUI();
    }

    private void Update()
    {
        // Rebuilding every frame keeps the day countdowns smooth. Each rebuild also rescans the
        // scene once for every building goal.
        UpdateScreenObjectivesUI();
        // Subscribers run every frame, whether or not the count has changed.
        OnPioneerPopulationChanged?.Invoke();
    }

    /// <summary>
    /// Вызывается при изменении сетки построек; обновление откладывается до конца кадра
    /// </summary>
    public void NotifyGridChanged()
    {
        // Each call starts its own coroutine, so several grid changes in one frame queue several
        // refreshes.
        StartCoroutine(DeferredGridUpdate());
    }

    private IEnumerator DeferredGridUpdate()
    {
        // Resumes after all of this frame's updates, so a room change made later in the same frame
        // is still counted.
        yield return new WaitForEndOfFrame();
        UpdateScreenObjectivesUI();
        OnPioneerPopulationChanged?.Invoke();
    }

    private void HandleDayChanged()
    {
        // Without DayManager there is no day count to compare the deadlines with.
        if (DayManager.Instance == null) return;

        int currentDay = DayManager.Instance.DayCount;

        // The deadline has passed: with iceCrisisTargetDay 6 this runs at DayCount 7. Enough ice
        // ends the crisis, and too little ends the game.
        if (iceCrisisActive && currentDay > iceCrisisTargetDay)
        {
            if (!HasEnoughResource(ResourceType.Ice, dynamicIceRequiredAmount))
            {
                TriggerGameOver($"{iceCrisisFailReason} (Требовалось: {dynamicIceRequiredAmount} ед.)");
                // Returning here skips the food check and the panel refresh once the game is over.
                return;
            }
            else
            {
                iceCrisisActive = false;
            }
        }

        // Food is checked only if the ice check did not end the game, and both crises can clear on
        // the same day.
        if (foodCrisisActive && currentDay > foodCrisisTargetDay)
        {
            if (!HasEnoughResource(ResourceType.Food, dynamicFoodRequiredAmount))
            {
                TriggerGameOver($"{foodCrisisFailReason} (Требовалось: {dynamicFoodRequiredAmount} ед.)");
                return;
            }
            else
            {
                foodCrisisActive = false;
            }
        }

        UpdateScreenObjectivesUI();
    }

    // =========================================================
    // УВЕДОМЛЕНИЕ О ГИБЕЛИ ОТРЯДА
    // =========================================================
    public void TriggerExpeditionDeathNotification()
    {
        // Without an assigned window, nothing happens, not even the sound.
        if (expeditionNotificationWindowObject != null)
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayExpedition_Death();
            }

            expeditionNotificationWindowObject.SetActive(true);

            // Writes into the first TMP_Text found under the window, replacing whatever that child
            // showed.
            TMP_Text textMesh = expeditionNotificationWindowObject.GetComponentInChildren<TMP_Text>();
            if (textMesh != null)
            {
                textMesh.text = $"<color=#FF6B6B><b>СВЯЗЬ ПОТЕРЯНА</b></color>\n{expeditionDeathNotificationText}";
            }
        }
    }

    // =========================================================
    // УВЕДОМЛЕНИЯ ИНВЕНТАРЯ ОБ ИСТОЩЕНИИ
    // =========================================================
    public void NotifyFoodDepleted()
    {
        // A running food crisis keeps its original amount and deadline, so repeated depletion
        // notices are ignored.
        if (foodCrisisActive) return;
        if (DayManager.Instance == null) return;

        // Converts per-tick use to per-day use over the 120 s day: with
        // TickDuration 5, tickScale = 24 ticks.
        float tickScale = DayManager.DayDuration / (Room_Hub.TickDuration > 0 ? Room_Hub.TickDuration : 5f);
        // Example: 10 pioneers with FoodPerPioneer 0.5 and 24 ticks per day give 120 per day. With
        // survivalDaysReserve 3, the target becomes 360.
        int baseF = UnityEngine.Mathf.CeilToInt(GetTotalBasePioneersCount() * Room_Hub.FoodPerPioneer * tickScale);
        // A zero or negative daily use, such as with no pioneers, falls back to a flat 50.
        dynamicFoodRequiredAmount = baseF > 0 ? baseF * survivalDaysReserve : 50;

        foodCrisisActive = true;
        // The deadline is an absolute DayCount, and the on-screen countdown counts from DayCount.
        foodCrisisTargetDay = DayManager.Instance.DayCount + crisisDurationDays;

        UpdateScreenObjectivesUI();

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayEvent_CrisisWarning();
        }
    }

    public void NotifyIceDepleted()
    {
        // An active ice crisis is not restarted, in the same way as food.
        if (iceCrisisActive) return;
        if (DayManager.Instance == null) return;

        float tickScale = DayManager.DayDuration / (Room_Hub.TickDuration > 0 ? Room_Hub.TickDuration : 5f);
        // Unlike food, the ice need does not depend on population. For example, BaseIcePerTick 2
        // times 24 ticks gives 48, and times the reserve 3 gives 144.
        int baseI = UnityEngine.Mathf.CeilToInt(Room_Hub.BaseIcePerTick * tickScale);
        dynamicIceRequiredAmount = baseI > 0 ? baseI * survivalDaysReserve : 50;

        iceCrisisActive = true;
        iceCrisisTargetDay = DayManager.Instance.DayCount + crisisDurationDays;

        UpdateScreenObjectivesUI();

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayEvent_CrisisWarning();
        }
    }

    // =========================================================
    // ОБНОВЛЕНИЕ ТЕКСТОВОГО ИНТЕРФЕЙСА НА ЭКРАНЕ
    // =========================================================

    public void UpdateScreenObjectivesUI()
    {
        // When this returns early, no text is built, but HandleDayChanged still checks the crisis
        // deadlines.
        if (screenObjectivesTextMesh == null || DayManager.Instance == null) return;

        string titleHex = ColorUtility.ToHtmlStringRGBA(titleColor);
        string defHex = ColorUtility.ToHtmlStringRGBA(defaultObjectiveColor);
        string doneHex = ColorUtility.ToHtmlStringRGBA(completedObjectiveColor);
        string crisisHex = ColorUtility.ToHtmlStringRGBA(crisisObjectiveColor);
        string timeHex = ColorUtility.ToHtmlStringRGBA(timeHighlightColor);

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.AppendLine($"<color=#{titleHex}><size=120%><b>{objectivesTitleText}</b></size></color>");
        sb.AppendLine($"<color=#{titleHex}>────────────────────</color>");
        sb.AppendLine();

        // 1. Прогресс КРИТИЧЕСКОЙ ЦЕЛИ: ПЕРЕЖИТЬ БУРЮ / ПОДГОТОВИТСЯ К БУРЕ
        float timeOfDayPercentage = DayManager.Instance.CurrentHour / 24.0f;
        // Example: DaysInCycle 10 and StormDurationDays 3 give 7, the cycle day the storm
        // countdown runs toward.
        int stormDayOffset = DayManager.Instance.DaysInCycle - DayManager.Instance.StormDurationDays;

        if (DayManager.Instance.CurrentWeather == WeatherState.SolarStorm)
        {
            // The +1 counts the current day as still ahead. For example, DaysInCycle 10 on cycle
            // day 9 at hour 12 gives 10 - 9 - 0.5 + 1 = 1.5, shown with one decimal.
            float timeLeftUntilSaveOrDeath = DayManager.Instance.DaysInCycle - DayManager.Instance.CurrentDayInCycle - timeOfDayPercentage + 1;
            timeLeftUntilSaveOrDeath = UnityEngine.Mathf.Max(0, timeLeftUntilSaveOrDeath);
            sb.AppendLine($"<color=#{crisisHex}><b>! {surviveStormObjectiveText} ({timeLeftText} <color=#{timeHex}>{timeLeftUntilSaveOrDeath:F1} {timeDaysText}</color>)</b></color>");
        }
        else
        {
            // Same formula measured against stormDayOffset, then rounded up. Offset 7 on day 5 at
            // hour 6 gives 7 - 5 - 0.25 + 1 = 2.75, shown as 3.
            float timeLeftUntilStorm = stormDayOffset - DayManager.Instance.CurrentDayInCycle - timeOfDayPercentage + 1;
            int displayVal = UnityEngine.Mathf.CeilToInt(UnityEngine.Mathf.Max(0, timeLeftUntilStorm));
            sb.AppendLine($"<color=#{defHex}>- {stormObjectiveText} ({timeLeftText} <color=#{timeHex}>{displayVal} {timeDaysText}</color>)</color>");
        }
        sb.AppendLine();

        // 2. Отображение БИНДИНГА по статическому списку СТРОЕНИЙ (ScriptableObjects)
        foreach (var objective in targetBuildings)
        {
            // Uses the same skip rule as AreAllObjectivesCompleted, so the panel and the story
            // result agree on which goals count.
            if (objective.buildingData == null || objective.buildingData.RoomComponent == null) continue;

            Type targetComponentType = objective.buildingData.RoomComponent.GetType();
            int currentCount = CountRoomsOfType(targetComponentType);
            bool isMet = currentCount >= objective.requiredCount;

            if (isMet)
            {
                sb.AppendLine($"<color=#{doneHex}>- {buildObjectiveText} {objective.buildingData.DisplayName}: {currentCount} / {objective.requiredCount}");
            }
            else
            {
                // Unmet goals share the cycle-end countdown, computed like the storm line but
                // rounded up to whole days.
                float timeLeftUntilEnd = DayManager.Instance.DaysInCycle - DayManager.Instance.CurrentDayInCycle - timeOfDayPercentage + 1;
                int displayValObj = UnityEngine.Mathf.CeilToInt(UnityEngine.Mathf.Max(0, timeLeftUntilEnd));
                sb.AppendLine($"<color=#{defHex}>- {buildObjectiveText} {objective.buildingData.DisplayName}: {currentCount} / {objective.requiredCount} ({timeDeadlineText} <color=#{timeHex}>{displayValObj} {timeDaysText}</color>)</color>");
            }
            sb.AppendLine();
        }

        // 3. БЛОК КРИЗИСА ИНВЕНТАРЯ ЛЬДА
        if (iceCrisisActive)
        {
            // Shows live stock next to the target. It reads 0 when there is no MainBaseInventory.
            int currentIce = GetResourceCount(ResourceType.Ice);

            // Counts down to the check in HandleDayChanged. Target day 6 at DayCount 4 and hour 18
            // gives 6 - 4 - 0.75 + 1 = 2.25.
            float timeLeftUntilCrisisEnd = iceCrisisTargetDay - DayManager.Instance.DayCount - timeOfDayPercentage + 1;
            timeLeftUntilCrisisEnd = UnityEngine.Mathf.Max(0, timeLeftUntilCrisisEnd);

            sb.AppendLine($"<color=#{crisisHex}>! КРИЗИС: Накопить Лед ({currentIce}/{dynamicIceRequiredAmount}) {timeDeadlineText} {timeLeftUntilCrisisEnd:F1} {timeDaysText}");
            sb.AppendLine();
        }

        // 4. БЛОК КРИЗИСА ИНВЕНТАРЯ ПРОВИАНТА
        if (foodCrisisActive)
        {
            int currentFood = GetResourceCount(ResourceType.Food);

            float timeLeftUntilCrisisEnd = foodCrisisTargetDay - DayManager.Instance.DayCount - timeOfDayPercentage + 1;
            timeLeftUntilCrisisEnd = UnityEngine.Mathf.Max(0, timeLeftUntilCrisisEnd);

            sb.AppendLine($"<color=#{crisisHex}>! КРИЗИС: Накопить Провиант ({currentFood}/{dynamicFoodRequiredAmount}) {timeDeadlineText} {timeLeftUntilCrisisEnd:F1} {timeDaysText}");
            sb.AppendLine();
        }

        // Each call replaces the whole panel text.
        screenObjectivesTextMesh.text = sb.ToString();
    }

    // =========================================================
    // ЛОГИКА ОПРЕДЕЛЕНИЯ РЕЗУЛЬТАТА И GAME OVER
    // =========================================================
    private void HandleCycleEnded()
    {
        // Story mode shows the result window. Survival clears both crises and play goes on. Any
        // other mode does nothing here.
        if (currentButtonMode == GameMode.Story)
        {
            TriggerStoryResult();
        }
        else if (currentButtonMode == GameMode.Survival)
        {
            // При пережитии бури Провиант/Лед обнуляются флагами
            iceCrisisActive = false;
            foodCrisisActive = false;
            UpdateScreenObjectivesUI();
        }
    }

    private void TriggerStoryResult()
    {
        // Time freezes and the window opens whatever the result.
        Time.timeScale = 0f;

        if (victoryWindowObject != null)
        {
            victoryWindowObject.SetActive(true);
        }

        if (victoryResultTextMesh != null)
        {
            // Evaluated at the moment the cycle ends, so a crisis still active at that point makes
            // this a bad ending.
            bool isSuccess = AreAllObjectivesCompleted();
            victoryResultTextMesh.text = isSuccess ? goodEndingText : badEndingText;
        }

        if (AudioManager.Instance != null)
        {
            // The same victory sound plays for both good and bad endings.
            AudioManager.Instance.PlayGameVictory();
        }
    }

    public void TriggerGameOver(string reason)
    {
        // Time stops here. HandleDayChanged returns right after calling this, so no further checks
        // run that day.
        Time.timeScale = 0f;

        string gameOverHex = ColorUtility.ToHtmlStringRGBA(gameOverPopupHeaderColor);

        if (gameOverWindowObject != null)
        {
            gameOverWindowObject.SetActive(true);

            var textComponent = gameOverWindowObject.GetComponentInChildren<TMP_Text>();
            if (textComponent != null)
            {
                // The header and the reason share one string, with the reason drawn at 80% size.
                textComponent.text = $"<color=#{gameOverHex}>{gameOverMainHeader}\n<size=80%>{reason}";
            }
        }

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayGameOver();
        }
    }

    // =========================================================
    // ВСПОМОГАТЕЛЬНЫЕ БИНД-МЕТОДЫ ДЛЯ ИНВЕНТАРИЯ
    // =========================================================
    private int CountRoomsOfType(Type roomType)
    {
        // Scans the whole scene on every call, once for each goal checked.
        RoomBase[] allRooms = UnityEngine.Object.FindObjectsByType<RoomBase>(FindObjectsSortMode.None);
        int count = 0;
        foreach (RoomBase r in allRooms)
        {
            // This is an exact type match, so a room whose class derives from roomType is not
            // counted.
            if (r != null && r.GetType() == roomType) count++;
        }
        return count;
    }

    private bool HasEnoughResource(ResourceType type, int amount)
    {
        // A missing inventory counts as not enough, so a crisis deadline reached without one ends
        // the game.
        return MainBaseInventory.Instance != null && MainBaseInventory.Instance.HasEnough(type, amount);
    }

    private int GetResourceCount(ResourceType type)
    {
        if (MainBaseInventory.Instance != null)
        {
            return MainBaseInventory.Instance.GetResourceCount(type);
        }
        // A missing inventory shows as 0 in the crisis lines.
        return 0;
    }
}
