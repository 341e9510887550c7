/*
 * Shop card for one building. It shows the name, the icon and one cost slot per construction cost.
 * A hover tooltip gives size, allowed zone and description. A left-button drag start hands the
 * building to GridPlacementManager.StartPlacement, but only if the room reports it can be built.
 * The drag-move and drag-end handlers are empty, so the card does nothing further during or after
 * the drag. Cost slots are spawned from a prefab in Setup, and RefreshCardCosts recolors them on
 * demand.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class ShopItemUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// When set, each slot's icon data comes from the database asset for the resource type.
    /// Otherwise the cost entry's own resource reference is used.
    /// </summary>
    [SerializeField] private ResourceDatabase resourceDatabase;

    [Header("Данные постройки")]
    [SerializeField] private BuildingData buildingData;

    [Header("UI Ссылки")]
    [SerializeField] private TMP_Text nameText;
    [SerializeField] private Image iconImage;

    // --- Динамические слоты цен ---
    [Header("Динамическая цена")]
    [SerializeField] private GameObject shopCostItemPrefab; // Префаб слота (Иконка + Цифра)
    [SerializeField] private Transform costContainer;      // Горизонтальный или Вертикальный лейаут для слотов

    private List<ShopCostElementUI> spawnedCostElements = new List<ShopCostElementUI>();

    public void Setup(BuildingData data)
    {
        buildingData = data;
        // buildingData is assigned before the check, so missing data or a missing room component
        // also turns drag and tooltip into no-ops.
        if (buildingData == null || buildingData.RoomComponent == null) return;

        if (nameText != null) nameText.text = data.DisplayName;
        if (iconImage != null) iconImage.sprite = data.DefaultIcon;

        GenerateCostVisuals(buildingData.RoomComponent.ConstructionCost);
    }

    /// <summary>
    /// Динамически спавнит слоты цен на основе списка
    /// </summary>
    private void GenerateCostVisuals(List<ResourceCost> costs)
    {
        // With no prefab or container, nothing is cleared or spawned.
        if (shopCostItemPrefab == null || costContainer == null) return;

        // Очищаем старые слоты, если карточка вдруг перенастраивается
        foreach (var element in spawnedCostElements)
        {
            if (element != null) Destroy(element.gameObject);
        }
        // Destroy takes effect at the end of the frame, but the list is emptied now so refresh
        // calls skip the old slots.
        spawnedCostElements.Clear();

        // Old slots are cleared before this check, so a null cost list leaves the card with no
        // cost slots at all.
        if (costs == null) return;

        foreach (var cost in costs)
        {
            if (cost.Resource == null) continue;

            GameObject spawnedObj = Instantiate(shopCostItemPrefab, costContainer);
            // An instance that lacks ShopCostElementUI stays in the container but is untracked, so
            // it is never cleared or recolored.
            if (spawnedObj.TryGetComponent<ShopCostElementUI>(out ShopCostElementUI costUI))
            {
                ResourceData dataAsset = null;
                if (resourceDatabase != null)
                    dataAsset = resourceDatabase.GetAsset(cost.Resource.Type);

                // Example: a cost of resource X with Amount 5 gives a slot showing "5" with the
                // database icon for X if one is found, and X's own icon if not.
                costUI.Setup(dataAsset != null ? dataAsset : cost.Resource, cost.Amount);
                spawnedCostElements.Add(costUI);
            }
        }
    }

    /// <summary>
    /// Инициирует перерисовку цен на кнопке магазина
    /// </summary>
    public void RefreshCardCosts()
    {
        foreach (var element in spawnedCostElements)
        {
            // Slots destroyed by Unity compare equal to null and are skipped.
            if (element != null) element.RefreshCostColor();
        }
    }

    // --- ЛОГИКА DRAG & DROP ПОСТРОЕК ---

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left) return;
        if (buildingData == null || buildingData.RoomComponent == null) return;

        // A room that cannot be built yet never starts placement, so the drag is silently ignored.
        if (!buildingData.RoomComponent.CanBuildRoom())
        {
            return; // Заблокируем выбор, если нечего строить
        }

        if (GridPlacementManager.Instance != null)
        {
            GridPlacementManager.Instance.StartPlacement(buildingData);
        }
    }

    public void OnDrag(PointerEventData eventData) { }
    public void OnEndDrag(PointerEventData eventData) { }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (TooltipUI.Instance == null || buildingData == null || buildingData.RoomComponent == null)
            return;

        TooltipUI.Instance.Show(BuildShopTooltipText());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (TooltipUI.Instance != null)
            TooltipUI.Instance.Hide();
    }

    private string BuildShopTooltipText()
    {
        var sb = new StringBuilder();
        var room = buildingData.RoomComponent;

        sb.AppendLine($"<b>{buildingData.DisplayName}</b>");
        sb.AppendLine($"Размер: {room.WidthInCells}x{room.HeightInCells} кл.");

        // Any zone value other than the two listed, including the unrestricted case, shows the
        // "any zone" text.
        string zone = buildingData.AllowedZone switch {
            PlacementZone.OnlySurface => "Только на поверхности",
            PlacementZone.OnlyUnderground => "Только под землей",
            _ => "В любой зоне"
        };
        sb.AppendLine($"Размещение: {zone}");
        sb.AppendLine();
        // TMP rich-text tags render the description smaller and in light grey below a blank line.
        sb.AppendLine($"<size=90%><color=#DDDDDD>{buildingData.Description}</color></size>");

        return sb.ToString();
    }
}
