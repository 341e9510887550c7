/*
 * Singleton shop window with two tabs: room cards and pioneer hire cards. Each tab is filled once
 * in Awake from its configured list and item prefab. The window is shown and hidden through the
 * CanvasGroup's alpha, raycast blocking and interactable flags, never by deactivating the object,
 * so the window and its cards stay active while hidden. Opening and closing also drive world
 * state: the runtime grid, the demolish buttons and the highlighted valid build zones. Build zones
 * follow the rooms tab, and on a tab switch they are updated only while the window blocks
 * raycasts. IsMouseOverShop tracks pointer enter and exit on the window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

[RequireComponent(typeof(CanvasGroup))]
public class ShopWindowUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public static ShopWindowUI Instance { get; private set; }

    [Header("Вкладка А: Комнаты")]
    [SerializeField] private List<BuildingData> availableBuildings;
    [SerializeField] private GameObject buildingItemPrefab;
    [SerializeField] private RectTransform buildingContentContainer;
    [SerializeField] private Toggle toggleBuildings;

    [Header("Вкладка Б: Пионеры")]
    [SerializeField] private List<PioneerHireData> availablePioneers;
    [SerializeField] private GameObject pioneerItemPrefab;
    [SerializeField] private RectTransform pioneerContentContainer;
    [SerializeField] private Toggle togglePioneers;

    [Header("Кнопки закрытия/открытия")]
    [SerializeField] private Button closeButton;
    [SerializeField] private Button openShopButton;
    /// <summary>
    /// Forced to false on close, so a hidden window is never reported as hovered.
    /// </summary>
    public bool IsMouseOverShop { get; private set; }

    private CanvasGroup canvasGroup;
    private RectTransform rectTransform;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        canvasGroup = GetComponent<CanvasGroup>();

        if (closeButton != null) closeButton.onClick.AddListener(CloseShop);
        if (openShopButton != null) openShopButton.onClick.AddListener(OpenShop);
        
        // Only turning a toggle on switches tabs. Turning a toggle off does nothing.
        if (toggleBuildings != null) toggleBuildings.onValueChanged.AddListener((isOn) => { if (isOn) SwitchTab(true); });
        if (togglePioneers != null) togglePioneers.onValueChanged.AddListener((isOn) => { if (isOn) SwitchTab(false); });

        PopulateBuildings();
        PopulatePioneers();

        // Setting isOn raises onValueChanged only when the value actually changes. The next two
        // lines set both containers directly for the case where no event fires.
        if (togglePioneers != null) togglePioneers.isOn = true; // Стартуем со вкладки найма пионеров
        if (buildingContentContainer != null) buildingContentContainer.gameObject.SetActive(false);
        if (pioneerContentContainer != null) pioneerContentContainer.gameObject.SetActive(true);
        
        // The window starts hidden. Each world-side call in CloseShop is skipped when its
        // singleton does not exist yet.
        CloseShop();
    }

    private void PopulateBuildings()
    {
        if (buildingItemPrefab == null || buildingContentContainer == null) return;

        // Clears any children already in the container. Destroy is deferred, so they remain until
        // the end of the frame.
        foreach (Transform child in buildingContentContainer) Destroy(child.gameObject);

        foreach (var building in availableBuildings)
        {
            if (building == null) continue;
            GameObject item = Instantiate(buildingItemPrefab, buildingContentContainer);
            if (item.TryGetComponent<ShopItemUI>(out ShopItemUI ui)) ui.Setup(building);
        }
    }

    private void PopulatePioneers()
    {
        if (pioneerItemPrefab == null || pioneerContentContainer == null) return;

        foreach (Transform child in pioneerContentContainer) Destroy(child.gameObject);

        foreach (var pioneerData in availablePioneers)
        {
            if (pioneerData == null) continue;
            GameObject item = Instantiate(pioneerItemPrefab, pioneerContentContainer);
            if (item.TryGetComponent<ShopPioneerItemUI>(out ShopPioneerItemUI ui)) ui.Setup(pioneerData);
        }
    }

    // --- УПРАВЛЕНИЕ ВИДИМОСТЬЮ И ПОДСВЕТКОЙ ---

    public void OpenShop()
    {
        SetUIVisibility(true, true);
        
        if (RuntimeGridRenderer.Instance != null) RuntimeGridRenderer.Instance.ShowGrid();
        
        if (GridPlacementManager.Instance != null)
        {
            // Demolish buttons are shown only while the shop is open. CloseShop hides them again.
            GridPlacementManager.Instance.ToggleAllDemolishButtons(true);
            
            // Показываем зеленые зоны сразу при открытии магазина, если активна вкладка комнат!
            if (toggleBuildings != null && toggleBuildings.isOn)
            {
                // At open time the zones match whichever tab is active.
                GridPlacementManager.Instance.ShowValidBuildZones();
            }
            else
            {
                GridPlacementManager.Instance.ClearValidBuildZones();
            }
        }
    }

    public void CloseShop()
    {
        SetUIVisibility(false, false);
        
        if (TooltipUI.Instance != null) TooltipUI.Instance.Hide();
        // This line must come after SetUIVisibility. With (false, false), SetUIVisibility calls
        // ShowGrid, and this line hides the grid again.
        if (RuntimeGridRenderer.Instance != null) RuntimeGridRenderer.Instance.HideGrid();
        
        if (GridPlacementManager.Instance != null)
        {
            GridPlacementManager.Instance.ToggleAllDemolishButtons(false);
            GridPlacementManager.Instance.ClearValidBuildZones();
        }
        
        IsMouseOverShop = false; // Принудительный сброс состояния курсора при закрытии
    }

    private void SwitchTab(bool showBuildings)
    {
        if (buildingContentContainer != null) buildingContentContainer.gameObject.SetActive(showBuildings);
        if (pioneerContentContainer != null) pioneerContentContainer.gameObject.SetActive(!showBuildings);

        // Синхронизация зеленых зон при переключении вкладок внутри уже открытого магазина!
        if (GridPlacementManager.Instance != null && canvasGroup != null && canvasGroup.blocksRaycasts)
        {
            if (showBuildings)
            {
                GridPlacementManager.Instance.ShowValidBuildZones();
            }
            else
            {
                GridPlacementManager.Instance.ClearValidBuildZones();
            }
        }
    }

    public void SetUIVisibility(bool isVisible, bool blockRaycasts)
    {
        if (canvasGroup == null) return;
        // Alpha 0 hides the window visually but leaves it active. Input is controlled by the two
        // flags below.
        canvasGroup.alpha = isVisible ? 1f : 0f;
        canvasGroup.blocksRaycasts = blockRaycasts;
        canvasGroup.interactable = isVisible;

        // The grid is shown for every combination except hidden-but-blocking (false, true). No
        // branch here ever hides the grid.
        if (RuntimeGridRenderer.Instance != null)
        {
            if (isVisible) RuntimeGridRenderer.Instance.ShowGrid();
            else if (!blockRaycasts) RuntimeGridRenderer.Instance.ShowGrid(); // Во время перетаскивания магазин блокирует луч, но сетка всё ещё видна
        }
    }

    /// <summary>
    /// Pointer events arrive only while the CanvasGroup blocks raycasts, so this flag changes only
    /// while the window is open.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) => IsMouseOverShop = true;
    public void OnPointerExit(PointerEventData eventData) => IsMouseOverShop = false;
}
