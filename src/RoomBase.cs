/*
 * Base behaviour for a grid room: it holds pioneers up to a capacity, seats them, and each frame
 * pays a consumed resource and adds a produced resource to MainBaseInventory at a rate set by who
 * is inside. Assign and remove calls first update the occupant list, then
 * RecalculateProductionSpeed, then seating and the enter or leave hook that switches room audio.
 * Update runs ProcessConsumption before ProcessProduction, and an unpaid consumption cycle holds
 * production back until a later payment succeeds. Upgrades replace capacity, output and base
 * duration from upgradeSettings level configs, and the pointer handlers show a tooltip built from
 * the same state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

/// <summary>
/// The Collider2D is what lets the event system raycast this object and deliver the pointer enter
/// and exit calls.
/// </summary>
[RequireComponent(typeof(Collider2D))]
public abstract class RoomBase : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Set by GetComponent in Start, not from the inspector; the enter and leave hooks call it
    /// without a null check, so it has to be set before pioneers are assigned.
    /// </summary>
    [HideInInspector] public RoomAudioEmitter RoomAudio;
    
    [Header("Construction Cost")]
    [SerializeField] private List<ResourceCost> constructionCost; 
    
    [Header("Visual Settings")]
    [SerializeField] private string displayName = "Название_Комнаты";
    public string DisplayName => displayName;

    public List<ResourceCost> ConstructionCost => constructionCost;

    [Header("Base Room Settings")]
    [SerializeField] protected int maxCapacity = 4;
    [Header("Рабочие точки пионеров")]
    [SerializeField] private List<Transform> pioneerSeatPoints = new List<Transform>();
    
    [Header("Hub Settings")]
    [SerializeField] private bool isHubRoom = false;
    
    /// <summary>
    /// List order is seat order: a pioneer's index here picks its seat point.
    /// </summary>
    protected List<PioneerBase> assignedPioneers = new List<PioneerBase>();

    public int CurrentOccupants => assignedPioneers.Count;
    public int MaxCapacity => maxCapacity;
    public bool IsFull => assignedPioneers.Count >= maxCapacity;
    
    /// <summary>
    /// Returns false when the room is full or the pioneer is already here. The pioneer is added
    /// before anything else, because the efficiency count and the seat index both read the list.
    /// </summary>
    public virtual bool AssignPioneer(PioneerBase pioneer)
    {
        if (IsFull) return false;
        
        if (!assignedPioneers.Contains(pioneer))
        {
            assignedPioneers.Add(pioneer);
            pioneer.SetCurrentRoom(this);
            RecalculateProductionSpeed();
            
            PlacePioneerInsideRoom(pioneer);
            OnPioneerEntered(pioneer);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removing shifts later pioneers down one index, so everyone is reseated; with three pioneers
    /// in seats 0, 1 and 2, removing the first moves the other two to seats 0 and 1. Pioneers not
    /// in the room are ignored.
    /// </summary>
    public virtual void RemovePioneer(PioneerBase pioneer)
    {
        if (assignedPioneers.Contains(pioneer))
        {
            assignedPioneers.Remove(pioneer);
            pioneer.SetCurrentRoom(null);
            RecalculateProductionSpeed();
            
            RearrangeAllPioneers();            
            OnPioneerLeft(pioneer);
        }
    }

    /// <summary>
    /// With no seat points the pioneer goes to the room's own position. Otherwise the seat is the
    /// list index modulo the seat count: with 3 seats, the fifth pioneer (index 4) takes seat 1. A
    /// null seat entry leaves the pioneer where it was.
    /// </summary>
    protected virtual void PlacePioneerInsideRoom(PioneerBase pioneer)
    {
        if (pioneerSeatPoints == null || pioneerSeatPoints.Count == 0)
        {
            pioneer.transform.position = this.transform.position;
            return;
        }

        int seatIndex = assignedPioneers.IndexOf(pioneer);
        if (seatIndex == -1) return;

        int cyclicalIndex = seatIndex % pioneerSeatPoints.Count;

        Transform seatPoint = pioneerSeatPoints[cyclicalIndex];
        if (seatPoint != null)
        {
            pioneer.transform.position = seatPoint.position;
        }
    }

    private void RearrangeAllPioneers()
    {
        foreach (var p in assignedPioneers)
        {
            if (p != null)
            {
                PlacePioneerInsideRoom(p);
            }
        }
    }

    /// <summary>
    /// Same steps as AssignPioneer without the capacity check, so this can take a room past
    /// maxCapacity; evacuation uses it so the hub accepts everyone.
    /// </summary>
    public void ForceAssignPioneer(PioneerBase pioneer)
    {
        if (!assignedPioneers.Contains(pioneer))
        {
            assignedPioneers.Add(pioneer);
            pioneer.SetCurrentRoom(this);
            RecalculateProductionSpeed();
            
            PlacePioneerInsideRoom(pioneer);
            OnPioneerEntered(pioneer);
        }
    }

    /// <summary>
    /// With a null hub nothing moves. The list is copied first because RemovePioneer changes
    /// assignedPioneers, and changing a list inside its own foreach throws.
    /// </summary>
    public void EvacuateAllPioneersTo(RoomBase hubRoom)
    {
        if (hubRoom == null) return;

        var pioneersToMove = new List<PioneerBase>(assignedPioneers);

        foreach (var pioneer in pioneersToMove)
        {
            // Removal comes first, so the pioneer's current room is cleared before the hub sets
            // itself as the new one.
            RemovePioneer(pioneer);
            hubRoom.ForceAssignPioneer(pioneer);
        }
    }
    /// <summary>
    /// Called after the pioneer was added, so the count check passes on every normal entry and
    /// audio switches on.
    /// </summary>
    protected virtual void OnPioneerEntered(PioneerBase pioneer)
    {
        if (assignedPioneers.Count > 0)
        {
            RoomAudio.SetRoomAudioActive(true);
        }
    }

    protected virtual void OnPioneerLeft(PioneerBase pioneer)
    {
        // An automated room goes on working, and sounding, with nobody in it.
        if (assignedPioneers.Count == 0 && !allowAutomation)
        {
            RoomAudio.SetRoomAudioActive(false);
        }
    }
    
    public bool IsHubRoom => isHubRoom;
    
    [Header("UI Demolish Link")]
    [SerializeField] private GameObject demolishButtonObject;
    /// <summary>
    /// Hub rooms never show or hide a demolish button.
    /// </summary>
    public void SetDemolishButtonActive(bool active)
    {
        if (isHubRoom) return;
        if (demolishButtonObject != null)
            demolishButtonObject.SetActive(active);
    }
    
    [Header("Grid Size Settings")]
    [SerializeField] private int widthInCells = 2;
    [SerializeField] private int heightInCells = 2;

    public int WidthInCells => widthInCells;
    public int HeightInCells => heightInCells;

    /// <summary>
    /// Stays (0, 0) until SetupGridOrigin is called.
    /// </summary>
    public Vector2Int GridOrigin { get; private set; }
    
    public void SetupGridOrigin(Vector2Int origin)
    {
        GridOrigin = origin;
    }
    
    /// <summary>
    /// Checks each cost entry on its own and skips entries with no resource; an empty cost list
    /// returns true.
    /// </summary>
    public bool CanBuildRoom()
    {
        foreach (ResourceCost c in constructionCost)
        {
            if (c.Resource == null) continue;
            if (!MainBaseInventory.Instance.HasEnough(c.Resource.Type, c.Amount))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Dictionary.Add throws if two cost entries share a resource type; entries with no resource
    /// are skipped here, as in CanBuildRoom.
    /// </summary>
    public void SpendConstructionResources()
    {
        Dictionary<ResourceType, int> d = new Dictionary<ResourceType, int>();
        foreach (ResourceCost c in constructionCost)
        {
            if(c.Resource == null) continue;
            d.Add(c.Resource.Type, c.Amount);
        }
        // Amounts are not checked here; CanBuildRoom is the check that reads the same list.
        if (MainBaseInventory.Instance != null)
            MainBaseInventory.Instance.SpendResources(d);
    }
    
    /// <summary>
    /// Progress inside the current production cycle; consumptionTimer runs separately against the
    /// base duration.
    /// </summary>
    private float tickTimer;     
    private float consumptionTimer;
    /// <summary>
    /// One point per pioneer, two for a pioneer holding RequiredRole.
    /// </summary>
    protected int currentTotalEfficiency;
    /// <summary>
    /// Base duration divided by efficiency; 0 means no production.
    /// </summary>
    protected float currentTickDuration = 1f;
    private bool hasPaidForCurrentTick;

    /// <summary>
    /// Start from productionSettings in Awake and are replaced by the level config on each upgrade.
    /// </summary>
    protected int runtimeAmountPerTick; 
    protected float runtimeBaseTickDuration; 

    [Header("Production Settings")]
    [SerializeField] [FormerlySerializedAs("l")] protected bool canProduceResources; 
    /// <summary>
    /// Lets the room produce at base speed with nobody inside, and OnPioneerLeft keeps its audio on
    /// when it empties.
    /// </summary>
    [SerializeField] protected bool allowAutomation;
    [SerializeField] protected ProductionSettings productionSettings; 
    
    [Header("Visual Effects (Popups)")]
    [SerializeField] private ResourceDatabase resourceDatabase;
    [SerializeField] private GameObject resourcePopupPrefab;
    [SerializeField] private Transform productionSpawnPoint;
    [SerializeField] private Transform consumptionSpawnPoint;
    
    /// <summary>
    /// Fraction of the current cycle done; 0 while the room has no cycle.
    /// </summary>
    public float ProductionProgress => currentTickDuration > 0f ? (tickTimer / currentTickDuration) : 0f;
    public int CurrentTotalEfficiency => currentTotalEfficiency;
    /// <summary>
    /// Returns the same number as ResourceConsumptionPerTick, whatever the consumed type is.
    /// </summary>
    public int EnergyConsumptionPerTick => productionSettings.ResourceConsumptionPerTick;
    public PioneerRole RequiredRole => productionSettings.RequiredRole;
    public ResourceType ConsumedResourceType => productionSettings.ConsumedResourceType;
    public int ResourceConsumptionPerTick => productionSettings.ResourceConsumptionPerTick;
    public ResourceType ProductionResource => productionSettings.Resource;
    public float RuntimeBaseTickDuration => runtimeBaseTickDuration;
    public float CurrentTickDuration => currentTickDuration;
    public int CurrentAmountPerTick => runtimeAmountPerTick;    
    public bool CanProduceResources => canProduceResources;
    public bool IsPowered => isPowered;
    /// <summary>
    /// Starts true and turns false only when a consumption payment fails.
    /// </summary>
    protected bool isPowered = true;
    
    [Header("Upgrade Settings")]
    [SerializeField] protected UpgradeSettings upgradeSettings;

    /// <summary>
    /// Level numbers are matched against LevelConfig.LevelNumber, starting from 1.
    /// </summary>
    private int currentLevel = 1;
    
    public int CurrentLevel => currentLevel;
    /// <summary>
    /// Max level means no config carries the next number; with configs for levels 2 and 3, a level
    /// 3 room is at max.
    /// </summary>
    public bool IsMaxLevel => GetConfigForLevel(currentLevel + 1) == null;
    
    /// <summary>
    /// False during a storm unless the room works in storms; otherwise it needs pioneers or
    /// automation, plus production enabled. isPowered is not part of it, so a room short of input
    /// still counts as working, and the tooltip relies on that to show the shortage.
    /// </summary>
    public virtual bool IsCurrentlyWorking
    {
        get
        {
            if (!productionSettings.DoesWorkInStorm &&
                DayManager.Instance != null &&
                DayManager.Instance.IsStormActive) return false;

            return ((currentTotalEfficiency > 0 || allowAutomation) && canProduceResources);
        }
    }

    /// <summary>
    /// Applies the storm test itself before asking IsCurrentlyWorking, so a subclass that overrides
    /// the property still gets the storm gate.
    /// </summary>
    public bool CheckRoomWorkingState()
    {
        if (!productionSettings.DoesWorkInStorm && DayManager.Instance != null && DayManager.Instance.IsStormActive)
            return false;

        return IsCurrentlyWorking;
    }
    
    /// <summary>
    /// Runtime values are copied before RecalculateProductionSpeed because it divides the base
    /// duration; with nobody inside the result is the base duration under automation and 0
    /// otherwise.
    /// </summary>
    protected virtual void Awake()
    {
        runtimeAmountPerTick = productionSettings.BaseAmountPerTick;
        runtimeBaseTickDuration = productionSettings.BaseTickDuration;
        
        RecalculateProductionSpeed();
    }

    /// <summary>
    /// RoomAudio is fetched here, after Awake, so subclasses call base.Start before touching it.
    /// </summary>
    protected virtual void Start()
    {
        if (MainBaseInventory.Instance != null)
        {
            MainBaseInventory.Instance.RegisterRoom(this);
        }

        RoomAudio = GetComponent<RoomAudioEmitter>();
    }

    protected virtual void OnDestroy() 
    {
        if (MainBaseInventory.Instance != null)
        {
            MainBaseInventory.Instance.UnregisterRoom(this);
        }
    }

    /// <summary>
    /// During a solar storm both timers freeze without a reset, so progress resumes afterwards. An
    /// idle room instead clears both timers and counts as powered, so its next staffed cycle starts
    /// from zero and pays on its first frame.
    /// </summary>
    protected virtual void Update()
    {
        if (!canProduceResources) return;
        
        if (DayManager.Instance != null &&
            !productionSettings.DoesWorkInStorm &&
            DayManager.Instance.CurrentWeather == WeatherState.SolarStorm)
        {
            return;
        }

        if (currentTotalEfficiency <= 0 && !allowAutomation)
        {
            isPowered = true;
            tickTimer = 0f;
            consumptionTimer = 0f;
            return;
        }
        
        // Consumption runs first, so a failed payment blocks production in the same frame.
        ProcessConsumption();

        if (isPowered)
        {
            ProcessProduction();
        }
    }

    /// <summary>
    /// Payments follow the base duration, not currentTickDuration, so more workers speed output but
    /// not input: with a 10 s base and efficiency 4, the room produces every 2.5 s and pays every
    /// 10 s.
    /// </summary>
    private void ProcessConsumption()
    {
        if (productionSettings.ResourceConsumptionPerTick <= 0)
        {
            isPowered = true;
            return;
        }

        consumptionTimer += Time.deltaTime;
        
        // The equality holds only on the first running frame after the timer was zero, so a fresh
        // cycle pays up front instead of a full base duration later; paused frames pay nothing.
        if (consumptionTimer >= runtimeBaseTickDuration || (consumptionTimer == Time.deltaTime && Time.deltaTime > 0f))
        {            
            if (TryPayForNewTick())
            {
                isPowered = true;
                
                // The first-frame payment leaves the timer as it is, so the next payment comes one
                // full base duration later; on a timed payment the overshoot is kept.
                if(consumptionTimer >= runtimeBaseTickDuration)
                {
                    consumptionTimer -= runtimeBaseTickDuration;
                }
            }
            else
            {
               // An unpaid cycle resets production progress, so any partial cycle is lost; the payment
               // is tried again on the next frame, and once it succeeds the next one is a full base
               // duration later.
               isPowered = false;
               tickTimer = 0f; 
               consumptionTimer = 0f;
            }
        }
    }
    
    /// <summary>
    /// At most one tick fires per frame, and subtracting keeps the remainder, so a frame longer
    /// than two cycles lets the extra ticks fire on the following frames.
    /// </summary>
    private void ProcessProduction()
    {
        if (currentTickDuration <= 0f) return;
            
        tickTimer += Time.deltaTime;
        if (tickTimer >= currentTickDuration)
        {
            tickTimer -= currentTickDuration;
            ExecuteProductionTick();
        }
    }

    /// <summary>
    /// A missing inventory counts as a failed payment and leaves the room unpowered; the popup
    /// appears only when the spend succeeds.
    /// </summary>
    private bool TryPayForNewTick()
    {
        if (productionSettings.ResourceConsumptionPerTick <= 0) 
            return true;
            
        if (MainBaseInventory.Instance == null) 
            return false;
            
        bool success = MainBaseInventory.Instance.TrySpendResource(productionSettings.ConsumedResourceType, productionSettings.ResourceConsumptionPerTick);
        if (success)
        {
             SpawnResourcePopup(productionSettings.ResourceConsumptionPerTick, productionSettings.ConsumedResourceType, false);
        }
        return success;
    }

    /// <summary>
    /// The amount added is always runtimeAmountPerTick; efficiency changes only how often this
    /// runs.
    /// </summary>
    private void ExecuteProductionTick()
    {
        if (MainBaseInventory.Instance != null)
        {
            MainBaseInventory.Instance.AddResource(productionSettings.Resource, runtimeAmountPerTick);
            
            SpawnResourcePopup(runtimeAmountPerTick, productionSettings.Resource, true);
        }
    }

    /// <summary>
    /// Example: a 12 s base with one pioneer holding the role and one without gives efficiency 3
    /// and a 4 s cycle. A pioneer with null Roles counts as 1. A nonzero result does not reset
    /// tickTimer, so shortening the cycle can make the next frame fire at once.
    /// </summary>
    protected void RecalculateProductionSpeed()
    {
        currentTotalEfficiency = 0;

        foreach (var pioneer in assignedPioneers)
        {
            if (pioneer.Roles != null && pioneer.Roles.Contains(productionSettings.RequiredRole))
            {
                currentTotalEfficiency += 2;
            }
            else
            {
                currentTotalEfficiency += 1;
            }
        }

        if (currentTotalEfficiency == 0)
        {
            if (allowAutomation)
            {
                currentTickDuration = runtimeBaseTickDuration;
            }
            else
            {
                currentTickDuration = 0f;
                tickTimer = 0f;
            }
        }
        else
        {
            currentTickDuration = runtimeBaseTickDuration / currentTotalEfficiency;
        }
    }

    /// <summary>
    /// A consumption popup uses the consumption point, then the production point, then the room's
    /// own transform; the position is shifted by up to 0.3 units either way on x. The icon stays
    /// null without a database or a matching asset.
    /// </summary>
    private void SpawnResourcePopup(int amount, ResourceType type, bool isProduction)
    {
        if (resourcePopupPrefab == null) return;

        Transform targetTransform = isProduction ? productionSpawnPoint : consumptionSpawnPoint;
        
        if (targetTransform == null)
            targetTransform = productionSpawnPoint != null ? productionSpawnPoint : transform;

        Vector3 spawnPos = targetTransform.position;
        spawnPos.x += UnityEngine.Random.Range(-0.3f, 0.3f);

        GameObject popupObj = Instantiate(resourcePopupPrefab, spawnPos, Quaternion.identity);
        
        if (popupObj.TryGetComponent<WorldResourcePopup>(out var popupScript))
        {
            Sprite resIcon = null;
            if (resourceDatabase != null)
            {
                ResourceData resData = resourceDatabase.GetAsset(type);
                if (resData != null) resIcon = resData.Icon;
            }
            
            popupScript.Setup(amount, resIcon, isProduction);
        }
    }
    
    /// <summary>
    /// Returns the first config with that level number, or null when there is none or no list at
    /// all.
    /// </summary>
    private LevelConfig? GetConfigForLevel(int level)
    {
        if (upgradeSettings.LevelConfigs == null) return null;
        
        foreach (var config in upgradeSettings.LevelConfigs)
        {
            if (config.LevelNumber == level)
                return config;
        }
        return null;
    }

    /// <summary>
    /// At max level this returns a new empty list.
    /// </summary>
    public List<ResourceCost> GetNextUpgradeCost()
    {
        var nextConfig = GetConfigForLevel(currentLevel + 1);
        if (nextConfig.HasValue)
            return nextConfig.Value.UpgradeCost;
            
        return new List<ResourceCost>(); 
    }

    /// <summary>
    /// Each condition is checked before anything is spent: a next config, an inventory, and enough
    /// of every cost. Only then is the cost paid and the level applied. The new capacity may be
    /// below the current occupant count; nobody is removed.
    /// </summary>
    public bool UpgradeRoom()
    {
        int nextLevelNum = currentLevel + 1;
        var nextConfig = GetConfigForLevel(nextLevelNum);

        if (!nextConfig.HasValue) return false;
        if (MainBaseInventory.Instance == null) return false;
        
        Dictionary<ResourceType, int> costToSpend = new Dictionary<ResourceType, int>();
        foreach (ResourceCost cost in nextConfig.Value.UpgradeCost)
        {
            costToSpend.Add(cost.Resource.Type, cost.Amount);
        }

        if (!MainBaseInventory.Instance.HasEnoughResources(costToSpend)) return false;

        MainBaseInventory.Instance.SpendResources(costToSpend);

        currentLevel = nextLevelNum;
        maxCapacity = nextConfig.Value.MaxCapacity;
        runtimeAmountPerTick = nextConfig.Value.AmountPerTick;
        runtimeBaseTickDuration = nextConfig.Value.BaseTickDuration;
        
        // Recomputed because the new base duration changes the cycle length for the same pioneers.
        RecalculateProductionSpeed();
        
        return true;
    }

    public LevelConfig? GetNextLevelConfig()
    {
        return GetConfigForLevel(currentLevel + 1);
    }
    
    /// <summary>
    /// The text is built once on entry, so it does not refresh while the pointer stays over the
    /// room.
    /// </summary>
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (TooltipUI.Instance == null || MainBaseInventory.Instance == null) return;
        
        TooltipUI.Instance.Show(BuildRoomTooltipText());
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (TooltipUI.Instance != null)
            TooltipUI.Instance.Hide();
    }
    
    /// <summary>
    /// Hides the tooltip when the room is disabled, which otherwise would stay up if the room went
    /// away under the pointer.
    /// </summary>
    private void OnDisable()
    {
        if (TooltipUI.Instance != null)
            TooltipUI.Instance.Hide();
    }

    /// <summary>
    /// The status line picks the storm message first, then the shortage message when unpowered but
    /// working, then working or idle. Production shows "-" when the cycle is 0, and consumption
    /// shows the base duration, or "-" when the room is not working.
    /// </summary>
    protected virtual string BuildRoomTooltipText()
    {
        bool isStorm = DayManager.Instance != null && DayManager.Instance.IsStormActive;
        bool stopsInStorm = !productionSettings.DoesWorkInStorm;

        StringBuilder sb = new StringBuilder();
        sb.AppendLine($"<b>{DisplayName}</b> <color=#FFD700>(Ур. {currentLevel})</color>");
        sb.AppendLine($"");
        sb.AppendLine($"Пионеры: <b>{CurrentOccupants} / {MaxCapacity}</b>");

        if (canProduceResources) 
        {
            string currentStatus = "";
            if (stopsInStorm && isStorm)
                currentStatus = "<color=#FF6B6B><b>Не работает из-за бури</b></color>";
            else
            {
                currentStatus = IsCurrentlyWorking ? "<color=#6BCB77>Работает</color>" : "<color=grey>В простое</color>";
    
                if (!isPowered && IsCurrentlyWorking)
                    currentStatus = "<color=#FF6B6B>Нет ресурсов!</color>";
            }

            sb.AppendLine($"");
            sb.AppendLine($"  Статус: {currentStatus}");
            sb.AppendLine($"");

            sb.AppendLine("<b>Производство:</b>");
            sb.AppendLine($"  +{runtimeAmountPerTick} ед. <b>{GetResourceLocalizedName(productionSettings.Resource)}</b>");
    
            if (currentTickDuration > 0f)
                sb.AppendLine($"  Каждые: <b>{currentTickDuration:F1} сек.</b> (базовый цикл: {runtimeBaseTickDuration:F1} сек.)");
            else
                sb.AppendLine($"  Каждые: <b>- сек.</b> (базовый цикл: {runtimeBaseTickDuration:F1} сек.)");

            if (productionSettings.ResourceConsumptionPerTick > 0)
            {
                sb.AppendLine($"");
                sb.AppendLine("<b>Потребление:</b>");
                sb.AppendLine($"  <color=#FF6B6B>-{productionSettings.ResourceConsumptionPerTick}</color> ед. <b>{GetResourceLocalizedName(productionSettings.ConsumedResourceType)}</b>");
        
                string nextTick = IsCurrentlyWorking ? runtimeBaseTickDuration.ToString("F1") : "-";
                sb.AppendLine($"  Каждые <b>{nextTick} сек.</b>");
            }
        }

        if (stopsInStorm)
        {
            if (isStorm)
            {
                sb.AppendLine($"");
                sb.AppendLine("<color=#FF6B6B><b>Не работает из-за бури!</b></color>");
            }
            else
            {
                sb.AppendLine($"");
                sb.AppendLine("<color=#FFD700><b>Перестанет работать в солнечную бурю</b></color>");
            }
        }
            
        return sb.ToString();
    }
    /// <summary>
    /// Returns a fixed display name for the six listed types and the enum name for any other.
    /// </summary>
    protected string GetResourceLocalizedName(ResourceType type)
    {
        switch (type)
        {
            case ResourceType.Electricity: return "электричества";
            case ResourceType.Food: return "провианта";
            case ResourceType.Ice: return "льда";
            case ResourceType.Regolith: return "реголита";
            case ResourceType.Titanium: return "титана";
            case ResourceType.RareEarthMetals: return "редких металлов";
            default: return type.ToString();
        }
    }
}
