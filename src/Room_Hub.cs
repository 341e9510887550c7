/*
 * Runs the base's life support: every base tick while working, it spends food for the whole
 * pioneer population and a fixed amount of ice, reports shortages to GameManager and signals a
 * grid change. Start creates two child Room_HubResourceProxy objects, one for food and one for
 * ice, and they carry the hub's consumption figures. The proxies are refreshed when the population
 * event fires, when hub occupancy changes, and once a frame after Start. Static properties copy
 * the hub settings in Awake, so a proxy can read food per pioneer without a reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Room_Hub : RoomBase
{
    [Header("Настройки жизнеобеспечения Хаба")]
    [SerializeField] private int foodConsumptionPerPioneer = 2; 
    [SerializeField] private int iceConsumptionPerTick = 5;
    
    [Header("Префаб-Спутник для верхнего UI")]
    [SerializeField] private Room_HubResourceProxy resourceProxyPrefab;
    
    [NonSerialized] private float hubLifeSupportTimer = 0f;
    /// <summary>
    /// Reused on every tick and cleared before it is filled.
    /// </summary>
    private Dictionary<ResourceType, int> consumptionCost = new Dictionary<ResourceType, int>();

    private Room_HubResourceProxy foodProxyObject;
    private Room_HubResourceProxy iceProxyObject;

    /// <summary>
    /// Shared by all instances and set in Awake, so with more than one hub the last one to wake
    /// decides them.
    /// </summary>
    public static int FoodPerPioneer { get; private set; } = 0;
    public static int BaseIcePerTick { get; private set; } = 0;
    /// <summary>
    /// Copied once in Awake, so later upgrades to the base duration do not change it.
    /// </summary>
    public static float TickDuration { get; private set; } = 0f;
    
    public int IceConsumptionPerTick => iceConsumptionPerTick;

    /// <summary>
    /// Uses the base-wide pioneer count, falling back to this room's occupants when the count is 0
    /// or there is no GameManager: 6 pioneers at 2 each gives 12 food per tick.
    /// </summary>
    public int TotalFoodConsumption
    {
        get
        {
            if (GameManager.Instance != null)
            {
                int totalPop = GameManager.Instance.GetTotalBasePioneersCount();
                int pop = totalPop > 0 ? totalPop : CurrentOccupants;
                return pop * foodConsumptionPerPioneer;
            }
            return CurrentOccupants * foodConsumptionPerPioneer;
        }
    }

    /// <summary>
    /// Runs after base.Awake, so runtimeBaseTickDuration already holds the settings value when it
    /// is copied.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        
        FoodPerPioneer = foodConsumptionPerPioneer;
        BaseIcePerTick = iceConsumptionPerTick;
        TickDuration = runtimeBaseTickDuration;
    }
    
    /// <summary>
    /// Paired with the unsubscribe in OnDisable, so the event does not reach a disabled or
    /// destroyed hub.
    /// </summary>
    private void OnEnable()
    {
        GameManager.OnPioneerPopulationChanged += SynchronizeDynamicConsumptionWithInventory;
    }

    private void OnDisable()
    {
        GameManager.OnPioneerPopulationChanged -= SynchronizeDynamicConsumptionWithInventory;
    }
    
    protected override void Start()
    {
        base.Start();
        if (RoomAudio != null) RoomAudio.SetRoomAudioActive(true);
        
        // Сбрасываем локальный таймер жизнеобеспечения при старте для 100% синхронизации
        hubLifeSupportTimer = 0f;

        // Without a prefab there are no proxies and no deferred sync, but the hub's own
        // consumption still runs.
        if (resourceProxyPrefab == null)
        {
            Debug.LogError($"[Room_Hub] На объекте {gameObject.name} не назначен префаб-спутник в инспекторе!");
            return;
        }

        // 2. Инстанцируем и инициализируем прокси для ПРОВИАНТА
        foodProxyObject = Instantiate(resourceProxyPrefab, transform);
        // The proxy gets the base duration once, here; UpdateProxyValues does not refresh it
        // later.
        foodProxyObject.Initialize(this, ResourceType.Food, runtimeBaseTickDuration, isFood: true);

        // 3. Инстанцируем и инициализируем прокси для ЛЬДА
        iceProxyObject = Instantiate(resourceProxyPrefab, transform);
        iceProxyObject.Initialize(this, ResourceType.Ice, runtimeBaseTickDuration, isFood: false);

        StartCoroutine(DeferredStartSync());
    }

    /// <summary>
    /// Waits one frame before the first sync, so the population is read after this frame's Start
    /// calls have run.
    /// </summary>
    private IEnumerator DeferredStartSync()
    {
        yield return null; 

        SynchronizeDynamicConsumptionWithInventory();
    }

    /// <summary>
    /// A paused game or a non-working hub freezes the timer without a reset. After a tick the timer
    /// goes back to 0 instead of subtracting, so that frame's overshoot is dropped.
    /// </summary>
    private void Update()
    {
        if (!IsCurrentlyWorking || Time.timeScale <= 0f) return;
        
        hubLifeSupportTimer += Time.deltaTime;
        if (hubLifeSupportTimer >= runtimeBaseTickDuration)
        {
            TickResourceConsumption();
            hubLifeSupportTimer = 0f;
        }
    }

    /// <summary>
    /// The shortage flags are read before spending, so they tell whether the stock covered this
    /// tick: with 5 pioneers at 2 food each and 8 food in stock, the food flag is set. The spend
    /// still goes ahead, and the notifications follow it.
    /// </summary>
    private void TickResourceConsumption()
    {
        if (MainBaseInventory.Instance == null) return;
        
        consumptionCost.Clear();
        
        int totalFood = TotalFoodConsumption;
        int iceAmountToConsume = iceConsumptionPerTick;

        bool isFoodDepleted = totalFood > 0 && !MainBaseInventory.Instance.HasEnough(ResourceType.Food, totalFood);
        bool isIceDepleted = iceAmountToConsume > 0 && !MainBaseInventory.Instance.HasEnough(ResourceType.Ice, iceAmountToConsume);

        if (totalFood > 0)
        {
            consumptionCost[ResourceType.Food] = totalFood;
        }
            
        if (iceAmountToConsume > 0)
        {
            consumptionCost[ResourceType.Ice] = iceAmountToConsume;
        }

        if (consumptionCost.Count > 0)
        {
            MainBaseInventory.Instance.SpendResources(consumptionCost);

            if (isFoodDepleted && GameManager.Instance != null)
            {
                GameManager.Instance.NotifyFoodDepleted();
            }

            if (isIceDepleted && GameManager.Instance != null)
            {
                GameManager.Instance.NotifyIceDepleted();
            }
        }
        
        // Fires on every tick that reaches this point, even when nothing was charged.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.NotifyGridChanged();
        }
    }

    /// <summary>
    /// Occupancy feeds the food fallback, so the proxies are refreshed on every entry and exit.
    /// </summary>
    protected override void OnPioneerEntered(PioneerBase pioneer)
    {
        base.OnPioneerEntered(pioneer);
        SynchronizeDynamicConsumptionWithInventory();
    }

    protected override void OnPioneerLeft(PioneerBase pioneer)
    {
        base.OnPioneerLeft(pioneer);
        SynchronizeDynamicConsumptionWithInventory();
    }

    /// <summary>
    /// The proxies are refreshed first, then the hub's own efficiency is recomputed.
    /// </summary>
    private void SynchronizeDynamicConsumptionWithInventory()
    {
        if (foodProxyObject != null) foodProxyObject.UpdateProxyValues();
        if (iceProxyObject != null) iceProxyObject.UpdateProxyValues();
        
        RecalculateProductionSpeed();
    }
    /// <summary>
    /// Any non-working state shows the shortage status here, and the consumption interval shows "∞"
    /// instead of the base duration.
    /// </summary>
    protected override string BuildRoomTooltipText()
    {
        StringBuilder sb = new StringBuilder();
        
        sb.AppendLine($"<b>{DisplayName}</b>");
        
        sb.AppendLine();
        sb.AppendLine($"Пионеры: <b>{CurrentOccupants} / {MaxCapacity}</b>");

        int totalBasePioneers = GameManager.Instance != null
            ? GameManager.Instance.GetTotalBasePioneersCount()
            : CurrentOccupants;
        sb.AppendLine($"Всего на базе: <b>{totalBasePioneers}</b>");
        sb.AppendLine();

        if (canProduceResources)
        {
            string currentStatus = IsCurrentlyWorking ? "<color=#6BCB77>Работает</color>" : "<color=#FF6B6B>Нет ресурсов!</color>";
            sb.AppendLine($"Статус: {currentStatus}");
            sb.AppendLine();
            
            sb.AppendLine($"<b>Производство: Кислород</b>");
            sb.AppendLine();
            
            sb.AppendLine($"<b>Потребление жизнеобеспечения:</b>");
            sb.AppendLine($"  <color=#FF6B6B>-{TotalFoodConsumption}</color> ед. <b>Провиант</b> <size=80%>(на всех {totalBasePioneers} пионеров)</size>");
            sb.AppendLine($"  <color=#FF6B6B>-{iceConsumptionPerTick}</color> ед. <b>Лед</b> <size=80%>(для пр-ва кислорода)</size>");
            
            string nextTick = IsCurrentlyWorking ? runtimeBaseTickDuration.ToString("F1") : "∞";
            sb.AppendLine($"  Каждые <b>{nextTick} сек.</b>");
            sb.AppendLine();
        }
        
        return sb.ToString();
    }
}
