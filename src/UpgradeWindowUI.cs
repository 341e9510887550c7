/*
 * Upgrade window shared by all rooms, reached through the static Instance. OpenWindow binds a room
 * and the button that opened it, and RefreshWindowData fills in level, stats, cost items and
 * whether the buy button is enabled. ExecuteUpgrade asks the room to upgrade, then either
 * refreshes the window or closes it at max level. Showing and hiding only change the CanvasGroup,
 * so the object stays active and Instance stays set.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeWindowUI : MonoBehaviour
{
    [SerializeField] private ResourceDatabase resourceDatabase;
    [Header("Заголовок окна")]
    [SerializeField] private TMP_Text roomNameText;

    [Header("Сравнение характеристик (Текст)")]
    [SerializeField] private TMP_Text currentLevelText;
    [SerializeField] private TMP_Text statsComparisonText;

    [SerializeField] private TMP_Text upgradeCostText;

    [Header("Динамическая стоимость апгрейда")]
    [SerializeField] private GameObject shopCostItemPrefab;
    [SerializeField] private Transform costContainer;
    /// <summary>
    /// Cost items spawned under costContainer. They are destroyed on each regeneration and on
    /// close.
    /// </summary>
    private List<ShopCostElementUI> spawnedCostElements = new List<ShopCostElementUI>();

    [Header("Кнопки управления")]
    [SerializeField] private Button buyUpgradeButton;
    [SerializeField] private Button closeWindowButton;

    private RoomBase activeRoom;
    private RoomUpgradeButton activeTriggerButton;
    private CanvasGroup canvasGroup;
    public static UpgradeWindowUI Instance { get; private set; }

    /// <summary>
    /// The first instance becomes Instance and any later copy destroys its own GameObject.
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        canvasGroup = GetComponent<CanvasGroup>();

        buyUpgradeButton.onClick.AddListener(ExecuteUpgrade);
        closeWindowButton.onClick.AddListener(CloseWindow);

        // Starts hidden through the CanvasGroup, not by deactivating, so the singleton stays
        // reachable.
        CloseWindow();
    }

    /// <summary>
    /// Without a CanvasGroup the window is never visually shown or hidden, but the data is still
    /// refreshed.
    /// </summary>
    public void OpenWindow(RoomBase room, RoomUpgradeButton triggerButton)
    {
        activeRoom = room;
        activeTriggerButton = triggerButton;

        if (canvasGroup != null)
        {
            canvasGroup.alpha = 1f;
            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;
        }

        RefreshWindowData();
    }

    /// <summary>
    /// The next level is shown as CurrentLevel + 1, so at level 2 the line reads 2 -&gt; 3.
    /// </summary>
    private void RefreshWindowData()
    {
        if (activeRoom == null) return;

        roomNameText.text = activeRoom.DisplayName;

        currentLevelText.text = $"Текущий Ур. {activeRoom.CurrentLevel} ->  <color=#6BCB77><b>{activeRoom.CurrentLevel + 1}</b></color>";

        GenerateUpgradeCostVisuals(activeRoom.GetNextUpgradeCost());

        LevelConfig? nextConfigNullable = activeRoom.GetNextLevelConfig();
        // When the room returns no next config, statsComparisonText is not assigned here and keeps
        // whatever it showed before.
        if (nextConfigNullable.HasValue)
        {
            LevelConfig nextConfig = nextConfigNullable.Value;

            // СРАВНЕНИЕ
            StringBuilder statsBuilder = new StringBuilder();

            statsBuilder.AppendLine("<align=center><b>Улучшение комнаты:</b></align>");

            statsBuilder.AppendLine($" Пионеры (шт.):       <b>{activeRoom.MaxCapacity}</b>  ->  <color=#6BCB77><b>{nextConfig.MaxCapacity}</b></color>");
            statsBuilder.AppendLine($" Продукция (ед.):     <b>{activeRoom.CurrentAmountPerTick}</b>  ->  <color=#6BCB77><b>{nextConfig.AmountPerTick}</b></color>");
            statsBuilder.AppendLine($" Базовый цикл (сек.): <b>{activeRoom.RuntimeBaseTickDuration:F1}</b>  ->  <color=#6BCB77><b>{nextConfig.BaseTickDuration:F1}</b></color>");

            statsComparisonText.text = statsBuilder.ToString();
        }

        // СТОИМОСТЬ
        Dictionary<ResourceType, int> finalCostDictionary = new Dictionary<ResourceType, int>();
        List<ResourceCost> costs = activeRoom.GetNextUpgradeCost();
        // Starts affordable. An empty cost list, or one whose entries all have a null Resource,
        // leaves the button enabled.
        bool canAfford = true;

        foreach (var cost in costs)
        {
            if (cost.Resource == null) continue;

            finalCostDictionary.Add(cost.Resource.Type, cost.Amount);

            // With no MainBaseInventory present, costs are not checked and count as affordable.
            if (MainBaseInventory.Instance != null && !MainBaseInventory.Instance.HasEnough(cost.Resource.Type, cost.Amount))
            {
                canAfford = false;
            }
        }

        buyUpgradeButton.interactable = canAfford;
    }

    private void ExecuteUpgrade()
    {
        if (activeRoom == null) return;

        // The upgrade sound plays before UpgradeRoom runs, so it is heard even when the upgrade
        // fails.
        if (AudioManager.Instance != null)
            AudioManager.Instance.PlayBuild_Upgrade();

        bool successAttempt = activeRoom.UpgradeRoom();

        if (successAttempt)
        {
            // At max level the trigger button hides itself through RefreshVisibility and the
            // window closes. Otherwise the window shows the next step. A failed upgrade leaves the
            // window unchanged.
            if (activeRoom.IsMaxLevel)
            {
                if (activeTriggerButton != null)
                {
                    activeTriggerButton.RefreshVisibility();
                }
                CloseWindow();
            }
            else
            {
                RefreshWindowData();
            }
        }
    }

    /// <summary>
    /// Clears the bound room, so later Refresh or Execute calls return early until OpenWindow runs
    /// again.
    /// </summary>
    public void CloseWindow()
    {
        activeRoom = null;
        activeTriggerButton = null;

        foreach (var element in spawnedCostElements)
        {
            if (element != null) Destroy(element.gameObject);
        }
        spawnedCostElements.Clear();

        if (canvasGroup != null)
        {
            canvasGroup.alpha = 0f;
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
        }
    }

    private void GenerateUpgradeCostVisuals(List<ResourceCost> costs)
    {


        // Without a prefab or container it returns before clearing, so any earlier cost items stay
        // in place.
        if (shopCostItemPrefab == null || costContainer == null)
        {
            return;
        }

        foreach (var element in spawnedCostElements)
        {
            if (element != null) Destroy(element.gameObject);
        }
        spawnedCostElements.Clear();

        if (costs == null)
        {
            return;
        }

        foreach (var cost in costs)
        {
            if (cost.Resource == null)
            {
                continue;
            }

            GameObject spawnedObj = Instantiate(shopCostItemPrefab, costContainer);
            // Only spawned objects that have a ShopCostElementUI are set up and tracked.
            if (spawnedObj.TryGetComponent<ShopCostElementUI>(out ShopCostElementUI uiElement))
            {
                // Resource data from resourceDatabase is preferred. The cost's own Resource is
                // used when there is no database or no asset matches.
                ResourceData metadata = null;
                if (resourceDatabase != null)
                {
                    metadata = resourceDatabase.GetAsset(cost.Resource.Type);
                }

                // Берем оригинальные метаданные из базы данных игры, если они найдены
                uiElement.Setup((metadata != null) ? metadata : cost.Resource, cost.Amount);
                spawnedCostElements.Add(uiElement);
            }
        }


    }
}
