/*
 * Owns the expedition map: it collects every ExpeditionLocation in the scene, including inactive
 * ones, and on each DayManager day change tells them to update their discovery status; at each
 * cycle end it resets them. It creates squads for headquarters from a prefab and keeps them in
 * activeSquads, which DayManager's storm purge also edits directly. It also hands out squad names
 * from a fixed pool without repeats, and takes names back when they are returned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExpeditionManager : MonoBehaviour
{
    public static ExpeditionManager Instance { get; private set; }

    [Header("References & Prefabs")]
    public ExpeditionLocation mainBaseLocation; 
    [SerializeField] private GameObject squadPrefab;   
    [SerializeField] private Transform mapSquadsContainer; 

    [Header("Active Systems")]
    public List<ExpeditionSquad> activeSquads = new List<ExpeditionSquad>(); 

    private List<ExpeditionLocation> allMapLocations = new List<ExpeditionLocation>(); 
    
    private static readonly string[] MasterSovietNames = new string[] 
    {
        "Восток", "Дружба", "Мир", "Заря", "Салют", 
        "Прогресс", "Искра", "Спутник", "Знамя", "Победа"
    };
    
    private List<string> availableSovietNames = new List<string>();
    private int currentPoolIndex = 0;
    
    public static System.Action<ExpeditionSquad> OnSquadArrivedNotification;

    void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
        
        // The name pool is filled before any other object can request a name in Start.
        ResetSovietNamesPool(); 
    }
    
    private void OnEnable()
    {
        DayManager.OnDayChanged += ProgressMapTime;
        DayManager.OnCycleEnded += ResetAllLocationsForNewCycle; 
    }

    private void OnDisable()
    {
        DayManager.OnDayChanged -= ProgressMapTime;
        DayManager.OnCycleEnded -= ResetAllLocationsForNewCycle; 
    }
    
    void Start()
    {
        ExpeditionLocation[] allFound = FindObjectsByType<ExpeditionLocation>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        allMapLocations.AddRange(allFound);
        // Runs one discovery pass at startup, so locations are evaluated before the first day
        // change.
        ProgressMapTime();
    }

    private void ProgressMapTime()
    {
        foreach (var loc in allMapLocations)
        {
            if (loc != null)
            {
                loc.EvaluateDiscoveryStatus(); 
            }
        }
    }

    private void ResetAllLocationsForNewCycle()
    {
        foreach (var loc in allMapLocations)
        {
            if (loc != null)
            {
                loc.ResetLocationForNewCycle();
            }
        }
    }

    public void ResetSovietNamesPool()
    {
        availableSovietNames.Clear();
        availableSovietNames.AddRange(MasterSovietNames);
        currentPoolIndex = 0;
    }

    public string GetUniqueSovietName()
    {
        if (availableSovietNames.Count == 0)
        {
            ResetSovietNamesPool();
        }

        // The index wraps to the start once it passes the end of the shrinking list.
        if (currentPoolIndex >= availableSovietNames.Count)
        {
            currentPoolIndex = 0; 
        }

        string chosenName = availableSovietNames[currentPoolIndex];
        // The index goes up after each removal, so every other remaining name is taken: the first,
        // third, fifth and so on, then the wrap picks from the rest. Once the pool is empty, it is
        // refilled with the full list.
        availableSovietNames.RemoveAt(currentPoolIndex);
        currentPoolIndex++; 
        
        return chosenName;
    }
    
    public void ReturnNameToPool(string name)
    {
        // Removes the fixed prefix and the closing quote mark so that only the bare name goes back
        // into the pool. A name already in the pool is not added again.
        string rawName = name.Replace("Штаб разведки «", "").Replace("»", "").Trim();
        
        if (!string.IsNullOrEmpty(rawName) && !availableSovietNames.Contains(rawName))
        {
            availableSovietNames.Add(rawName);
        }
    }

    public ExpeditionSquad CreateSquadForHeadquarters(Room_IntelligenceHeadquarters hq, string sovietName)
    {
        if (squadPrefab == null || mapSquadsContainer == null) 
        {
            return null;
        }

        GameObject squadObj = Instantiate(squadPrefab, mapSquadsContainer);
        
        // Places the new squad on the map at the main base's anchored position.
        if (mainBaseLocation != null && squadObj.TryGetComponent<RectTransform>(out var rect))
        {
            rect.anchoredPosition = mainBaseLocation.GetComponent<RectTransform>().anchoredPosition;
        }
        
        // If the prefab has no ExpeditionSquad, null is returned and the squad is not tracked.
        if (squadObj.TryGetComponent<ExpeditionSquad>(out var squad))
        {
            squad.squadName = "Отряд «" + sovietName + "»"; 
            squad.LinkToHeadquarters(hq); 
            
            activeSquads.Add(squad);
            return squad;
        }
        return null;
    }
    
    public void RemoveAndDestroySquad(ExpeditionSquad squad)
    {
        if (squad == null) return;

        if (activeSquads.Contains(squad))
        {
            activeSquads.Remove(squad);
        }

        squad.DestroySquadInternals();
    }

    public void NotifySquadArrived(ExpeditionSquad squad)
    {
        OnSquadArrivedNotification?.Invoke(squad);
        
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayExpedition_Return(); 
        }
    }

    public bool TrySendSquadFromHQ(Room_IntelligenceHeadquarters hq, ExpeditionLocation target)
    {
        foreach (var squad in activeSquads)
        {
            // Sends the first squad of this headquarters that is idle at base. It returns false
            // when the headquarters has no squad or all its squads are out.
            if (squad.HomeHeadquarters == hq && squad.CurrentState == SquadState.IdleAtBase)
            {
                squad.SendToLocation(target);
                return true;
            }
        }
        return false;
    }
}
