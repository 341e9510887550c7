/*
 * Shows one resource cost as an icon and an amount. The amount is green when the base inventory
 * holds enough of that resource and red otherwise. Setup stores the type and amount, subscribes to
 * the inventory's change event and colors the text at once. Every later change to the tracked type
 * repeats the check, and OnDestroy removes the subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShopCostElementUI : MonoBehaviour
{
    [Header("UI Компоненты")]
    [SerializeField] private Image iconImage;
    [SerializeField] private TMP_Text countText;

    private ResourceType trackedType;
    private int requiredAmount;

    public void Setup(ResourceData data, int amount)
    {
        // Null data leaves the slot blank, unsubscribed and uncolored.
        if (data == null) return;

        trackedType = data.Type;
        requiredAmount = amount;

        if (iconImage != null) iconImage.sprite = data.Icon;
        if (countText != null) countText.text = amount.ToString();

        if (MainBaseInventory.Instance != null)
        {
            MainBaseInventory.Instance.OnResourceChanged += OnInventoryChanged;
        }

        RefreshCostColor();
    }

    private void OnInventoryChanged(ResourceType type, int currentAmount)
    {
        // Events for other resource types are ignored. The amount passed in is not used because
        // HasEnough reads the inventory again.
        if (type == trackedType)
        {
            RefreshCostColor();
        }
    }

    /// <summary>
    /// Динамически проверяет, хватает ли ресурсов, и красит цифру в Зеленый или Красный!
    /// </summary>
    public void RefreshCostColor()
    {
        if (countText == null || MainBaseInventory.Instance == null) return;

        bool hasEnoughForThis = MainBaseInventory.Instance.HasEnough(trackedType, requiredAmount);

        if (hasEnoughForThis)
        {
            countText.color = new Color(0.42f, 0.80f, 0.47f); // Мягко-зеленый
        }
        else
        {
            countText.color = new Color(1.00f, 0.42f, 0.42f); // Предупреждающий красный
        }
    }

    private void OnDestroy()
    {
        if (MainBaseInventory.Instance != null)
        {
            MainBaseInventory.Instance.OnResourceChanged -= OnInventoryChanged;
        }
    }
}
