/*
 * Shop card for hiring one pioneer type. It shows an icon, an editable name, a role list and cost
 * slots, and lets the player drag a hire onto a room. When a left-button drag starts and the cost
 * is affordable, it spawns a preview pioneer at the cursor, closes the shop and starts the
 * pioneer's own drag from its head body. On release it destroys the preview, reopens the shop and
 * looks for a RoomBase under the cursor. If that room is not full and the cost is still
 * affordable, resources are spent and a new pioneer is instantiated and assigned to the room.
 * isDragging links the start and the end, so a drag end without an accepted start does nothing.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class ShopPioneerItemUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private ResourceDatabase resourceDatabase;

    [Header("UI Компоненты")]
    [SerializeField] private Image iconImage;
    [SerializeField] private TMP_InputField nameInputField;
    [SerializeField] private TMP_Text rolesListText;

    private PioneerHireData hireData;
    private Camera mainCamera;
    private GameObject previewInstance;
    private bool isDragging = false;

    // --- Динамические слоты цен ---
    [Header("Динамическая цена")]
    [SerializeField] private GameObject shopCostItemPrefab; // Префаб слота (Иконка + Цифра)
    [SerializeField] private Transform costContainer;      // Горизонтальный или Вертикальный лейаут для слотов

    private List<ShopCostElementUI> spawnedCostElements = new List<ShopCostElementUI>();

    private void Awake()
    {
        // Cached here for the drop-point conversion in OnEndDrag. OnBeginDrag queries Camera.main
        // again instead.
        mainCamera = Camera.main;
    }

    public void Setup(PioneerHireData data)
    {
        hireData = data;

        if (iconImage != null) iconImage.sprite = data.DefaultIcon;
        if (nameInputField != null) nameInputField.text = data.DefaultName;

        // With no roles, rolesListText keeps whatever text the prefab had.
        if (rolesListText != null && data.Roles != null && data.Roles.Count > 0)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var role in data.Roles)
            {
                // A separator goes before every role except the first: Scout then Miner gives
                // "Разведчик, Шахтёр".
                if (sb.Length > 0) sb.Append(", ");
                sb.Append(GetRoleLocalizedName(role));
            }
            rolesListText.text = sb.ToString();
        }

        // A null HireCost clears the existing slots and spawns none.
        GenerateCostVisuals(hireData != null ? hireData.HireCost : null);
    }

    /// <summary>
    /// Динамически спавнит слоты цен на основе списка
    /// </summary>
    private void GenerateCostVisuals(List<ResourceCost> costs)
    {
        if (shopCostItemPrefab == null || costContainer == null) return;

        // Очищаем старые слоты, если карточка вдруг перенастраивается
        foreach (var element in spawnedCostElements)
        {
            if (element != null) Destroy(element.gameObject);
        }
        spawnedCostElements.Clear();

        if (costs == null) return;

        foreach (var cost in costs)
        {
            if (cost.Resource == null) continue;

            GameObject spawnedObj = Instantiate(shopCostItemPrefab, costContainer);
            if (spawnedObj.TryGetComponent<ShopCostElementUI>(out ShopCostElementUI costUI))
            {
                ResourceData dataAsset = null;
                if (resourceDatabase != null)
                    dataAsset = resourceDatabase.GetAsset(cost.Resource.Type);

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
            if (element != null) element.RefreshCostColor();
        }
    }

    // --- ЛОГИКА DRAG & DROP И РАЗМЕЩЕНИЯ ПИОНЕРОВ ---

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left) return;
        // Affordability is checked before anything is spawned, so a card the player cannot afford
        // cannot be dragged.
        if (hireData == null || !CanAfford()) return;

        isDragging = true;

        // 1. Визуально создаем потенциального пионера под курсором
        Camera uiCam = Camera.main;
        Vector3 worldPos = uiCam != null ? uiCam.ScreenToWorldPoint(eventData.position) : Vector3.zero;
        // z is forced to 0 so the preview sits on the 2D gameplay plane whatever depth the
        // conversion returned.
        worldPos.z = 0f;

        // The preview is a full instance of the pioneer prefab. It is always destroyed on release,
        // and a successful hire creates a separate new instance.
        previewInstance = Instantiate(hireData.PioneerPrefab, worldPos, Quaternion.identity);
        
        // Скрываем магазин, чтобы не мешал смотреть, зажали пионера!
        if (ShopWindowUI.Instance != null) ShopWindowUI.Instance.CloseShop();

        // Настраиваем его
        if (previewInstance.TryGetComponent<PioneerBase>(out PioneerBase pioneer))
        {
            // An empty name field falls back to the default name, the same rule BuyAndPlacePioneer
            // uses.
            pioneer.DisplayName = nameInputField != null && !string.IsNullOrEmpty(nameInputField.text) ? nameInputField.text : hireData.DefaultName;
            // The role list is copied, so changing the pioneer's roles never changes the hire
            // data's list.
            pioneer.Roles = new List<PioneerRole>(hireData.Roles);
            pioneer.SetCurrentRoom(null);
            if (TooltipUI.Instance != null)
            {
                TooltipUI.Instance.Hide();
                // Hiding first replaces the card's hover tooltip with the pioneer's own tooltip.
                TooltipUI.Instance.Show(pioneer.BuildTooltipText());
            }

            // Ищем тело головы (объект с "head" в имени)
            Rigidbody2D headRb = null;
            // Passing true searches inactive children as well. The first body whose object name
            // contains "head", in any letter case, is used.
            Rigidbody2D[] rbs = previewInstance.GetComponentsInChildren<Rigidbody2D>(true);
            foreach (var rb in rbs)
            {
                if (rb.gameObject.name.ToLower().Contains("head"))
                {
                    headRb = rb;
                    break;
                }
            }

            if (headRb != null)
            {
                // Передаем сразу в драг-метод головы!
                pioneer.StartDragFromShop(headRb, worldPos);
            }
            else
            {
                // Without a head body, the pioneer still gets the start position but no body to
                // drag by.
                pioneer.StartDragFromShop(null, worldPos);
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isDragging || previewInstance == null) return;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isDragging) return;
        // The flag is cleared before any other work, so a second end event for the same drag
        // returns at once.
        isDragging = false;

        // The preview is destroyed whether or not the drop succeeds.
        if (previewInstance != null) Destroy(previewInstance); // Уничтожаем превьюшку

        if (ShopWindowUI.Instance != null) ShopWindowUI.Instance.OpenShop(); // Открываем назад для удобства
        if (TooltipUI.Instance != null) TooltipUI.Instance.Hide();

        Vector3 worldPos = mainCamera.ScreenToWorldPoint(eventData.position);
        worldPos.z = 0f;

        // Only colliders whose own GameObject carries RoomBase count. The first such collider
        // returned wins.
        Collider2D[] colliders = Physics2D.OverlapPointAll(worldPos);
        RoomBase hoveredRoom = null;

        foreach (var col in colliders)
        {
            if (col.TryGetComponent<RoomBase>(out RoomBase room))
            {
                hoveredRoom = room;
                break;
            }
        }

        // Если дропнули в целевую свободную комнату — нанимаем пионера!
        if (hoveredRoom != null && !hoveredRoom.IsFull && CanAfford())
        {
            // Affordability is checked again here because the inventory can change while the drag
            // is in progress.
            BuyAndPlacePioneer(hoveredRoom, worldPos);
        }
    }

    private void BuyAndPlacePioneer(RoomBase room, Vector3 position)
    {
        // Resources are spent first, then the pioneer is instantiated and assigned to the room.
        SpendResources();

        GameObject pioneerObj = Instantiate(hireData.PioneerPrefab, position, Quaternion.identity);
        if (pioneerObj.TryGetComponent<PioneerBase>(out PioneerBase pioneer))
        {
            // Names and roles are applied again because this is a fresh instance, not the preview.
            pioneer.DisplayName = nameInputField != null && !string.IsNullOrEmpty(nameInputField.text) ? nameInputField.text : hireData.DefaultName;
            pioneer.Roles = new List<PioneerRole>(hireData.Roles);
            room.AssignPioneer(pioneer);
        }
    }

    // --- ЭКОНОМИКА МАГАЗИНА ---

    private bool CanAfford()
    {
        // Without an inventory or hire data, nothing is affordable.
        if (MainBaseInventory.Instance == null || hireData == null) return false;

        // An empty cost list counts as affordable; a null list throws, and a cost with no resource
        // is skipped, as the cost display skips it.
        foreach (var cost in hireData.HireCost)
        {
            if (cost.Resource == null) continue;
            if (!MainBaseInventory.Instance.HasEnough(cost.Resource.Type, cost.Amount)) return false;
        }
        return true;
    }

    private void SpendResources()
    {
        Dictionary<ResourceType, int> costDict = new Dictionary<ResourceType, int>();
        foreach (var cost in hireData.HireCost)
        {
            if (cost.Resource == null) continue;
            // Each resource type may appear only once, because Dictionary.Add throws
            // ArgumentException on a repeated key.
            costDict.Add(cost.Resource.Type, cost.Amount);
        }
        MainBaseInventory.Instance.SpendResources(costDict);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (TooltipUI.Instance == null || hireData == null)
            return;

        var sb = new StringBuilder();
        sb.AppendLine("<b>Контракт найма</b>");
        sb.AppendLine();
        // The tooltip shows the field's current text as is, empty or not, with no fallback to the
        // default name.
        sb.AppendLine($"Кандидат: {(nameInputField != null ? nameInputField.text : string.Empty)}");
        TooltipUI.Instance.Show(sb.ToString());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (TooltipUI.Instance != null)
            TooltipUI.Instance.Hide();
    }

    private string GetRoleLocalizedName(PioneerRole role)
    {
        // Roles not listed here fall back to their enum name.
        return role switch
        {
            PioneerRole.Scout => "Разведчик",
            PioneerRole.Miner => "Шахтёр",
            PioneerRole.Electrician => "Электрик",
            PioneerRole.Agronomist => "Агроном",
            _ => role.ToString()
        };
    }
}
