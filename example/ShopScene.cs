using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The gameplay scene's shop (building and pioneer tabs) and its upgrade window.</summary>
public static class ShopScene
{
    /// <summary>A cost slot: an icon and a number.</summary>
    public static GameObject CostElementPrefab(string name)
    {
        var slot = EngineHost.CreatePrefab(name, typeof(RectTransform), typeof(ShopCostElementUI));
        slot.GetComponent<ShopCostElementUI>().Set("iconImage", Kit.Image("Icon", slot.transform)).Set("countText", Kit.Text("Count", slot.transform));
        return slot;
    }

    public static void Build(Transform canvas, ResourceDatabase database, List<BuildingData> buildings, List<PioneerHireData> hires)
    {
        var cost = CostElementPrefab("Cost");

        var card = EngineHost.CreatePrefab("BuildingCard", typeof(RectTransform), typeof(Image), typeof(ShopItemUI));
        card.GetComponent<ShopItemUI>().Set("resourceDatabase", database).Set("nameText", Kit.Text("Name", card.transform))
            .Set("iconImage", Kit.Image("Icon", card.transform)).Set("shopCostItemPrefab", cost).Set("costContainer", Kit.Ui("Costs", card.transform).transform);

        var pioneerCard = EngineHost.CreatePrefab("PioneerCard", typeof(RectTransform), typeof(Image), typeof(ShopPioneerItemUI));
        var input = Kit.Ui("NameInput", pioneerCard.transform, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
        input.textComponent = Kit.Text("Text", input.transform);
        pioneerCard.GetComponent<ShopPioneerItemUI>().Set("resourceDatabase", database).Set("iconImage", Kit.Image("Icon", pioneerCard.transform))
            .Set("nameInputField", input).Set("rolesListText", Kit.Text("Roles", pioneerCard.transform))
            .Set("shopCostItemPrefab", cost).Set("costContainer", Kit.Ui("Costs", pioneerCard.transform).transform);

        var open = Kit.Button("OpenShop", canvas, "Магазин");
        var shop = Kit.Ui("Shop", canvas, typeof(CanvasGroup), typeof(ShopWindowUI)).GetComponent<ShopWindowUI>();
        var tabs = Kit.Ui("Tabs", shop.transform, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
        shop.Set("availableBuildings", buildings).Set("buildingItemPrefab", card)
            .Set("buildingContentContainer", Kit.Ui("BuildingsContent", shop.transform).transform)
            .Set("toggleBuildings", Kit.Toggle("BuildingsTab", tabs.transform, tabs))
            .Set("availablePioneers", hires).Set("pioneerItemPrefab", pioneerCard)
            .Set("pioneerContentContainer", Kit.Ui("PioneersContent", shop.transform).transform)
            .Set("togglePioneers", Kit.Toggle("PioneersTab", tabs.transform, tabs))
            .Set("closeButton", Kit.Button("CloseShop", shop.transform, "Закрыть")).Set("openShopButton", open);

        var window = Kit.Ui("UpgradeWindow", canvas, typeof(CanvasGroup), typeof(UpgradeWindowUI)).GetComponent<UpgradeWindowUI>();
        var w = window.transform;
        window.Set("resourceDatabase", database).Set("roomNameText", Kit.Text("RoomName", w)).Set("currentLevelText", Kit.Text("Level", w))
            .Set("statsComparisonText", Kit.Text("Stats", w)).Set("upgradeCostText", Kit.Text("CostLabel", w, "Стоимость:"))
            .Set("shopCostItemPrefab", cost).Set("costContainer", Kit.Ui("Costs", w).transform)
            .Set("buyUpgradeButton", Kit.Button("Buy", w, "Купить")).Set("closeWindowButton", Kit.Button("Close", w, "Закрыть"));
    }
}
