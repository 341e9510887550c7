using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The gameplay scene's expedition map, its locations, the squad prefab and the arrival banner.</summary>
public static class MapScene
{
    public static void Build(Transform canvas, Transform hud, DayManager day, TooltipUI tooltip, ResourceDatabase database, Dictionary<ResourceType, ResourceData> res)
    {
        var map = Kit.Ui("ExpeditionMap", canvas, typeof(ExpeditionMapUI)).GetComponent<ExpeditionMapUI>();
        var view = Kit.Ui("MapView", map.transform, typeof(CanvasGroup));
        day.Set("globalMapBackgroundImage", Kit.Image("MapBackground", view.transform));
        var squads = Kit.Ui("Squads", view.transform);

        ExpeditionChoice Choice(string what, string outcome, ResourceType type, int amount) => new ExpeditionChoice
        {
            description = what, outcomeText = outcome, rewards = new List<ResourceCost> { new ResourceCost { Resource = res[type], Amount = amount } },
        };
        ExpeditionLocation Location(string name, float x, float y, ExpeditionLocationData data, int dayOfDiscovery)
        {
            var go = Kit.Ui(name, view.transform, typeof(CanvasGroup), typeof(LocationInventory), typeof(Button), typeof(ExpeditionLocation)).At(x, y);
            var location = go.GetComponent<ExpeditionLocation>().Set("locationNameText", Kit.Text("Label", go.transform));
            location.data = data;
            location.IsMainBase = data == null;
            location.dayOfDiscovery = dayOfDiscovery;
            go.GetComponent<Button>().onClick.AddListener(location.OnLocationPressed);
            return location;
        }
        ExpeditionLocationData Data(string name, ExpeditionLocationType type, float travel, ExpeditionChoice a, ExpeditionChoice b)
        {
            var data = Kit.Asset<ExpeditionLocationData>(name);
            data.locationName = name;
            data.type = type;
            data.description = "Точка интереса: " + name + ".";
            data.icon = Kit.Blank(64, 64);
            data.baseTravelDuration = travel;
            data.choiceA = a;
            data.choiceB = b;
            return data;
        }

        var home = Location("MainBaseLocation", 0, 0, null, 1);
        Location("Crater", 200, 100, Data("Кратер", ExpeditionLocationType.ResourceSource, 60f,
            Choice("Собрать реголит", "Отряд набрал реголита.", ResourceType.Regolith, 20),
            Choice("Искать титан", "Отряд нашёл титан.", ResourceType.Titanium, 4)), 1);
        Location("Camp", -150, 180, Data("Заброшенный лагерь", ExpeditionLocationType.AbandonedCamp, 90f,
            Choice("Обыскать склад", "На складе нашлись пайки.", ResourceType.Food, 15),
            Choice("Разобрать генератор", "Генератор отдал лёд из охладителя.", ResourceType.Ice, 10)), 1);
        Location("Ridge", 300, -120, Data("Хребет", ExpeditionLocationType.Landmark, 120f,
            Choice("Спуститься в расщелину", "В расщелине блестят редкие металлы.", ResourceType.RareEarthMetals, 3),
            Choice("Осмотреть склон", "На склоне лежал титан.", ResourceType.Titanium, 2)), 3);

        var window = Kit.Ui("LocationWindow", map.transform, typeof(ExpeditionLocationWindowUI)).GetComponent<ExpeditionLocationWindowUI>();
        var w = window.transform;
        window.titleText = Kit.Text("Title", w);
        window.descriptionText = Kit.Text("Description", w);
        window.locationIcon = Kit.Image("Icon", w);
        window.buttonChoiceA = Kit.Button("ChoiceA", w, "");
        window.textChoiceA = window.buttonChoiceA.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        window.buttonChoiceB = Kit.Button("ChoiceB", w, "");
        window.textChoiceB = window.buttonChoiceB.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        window.buttonSendHome = Kit.Button("SendHome", w, "Домой");
        var reward = ShopScene.CostElementPrefab("Reward");
        window.Set("rewardPrefab", reward).Set("rewardContainer", Kit.Ui("Rewards", w).transform).Set("resourceDatabase", database);
        map.Set("tooltip", tooltip).Set("mapVisualGroup", view.GetComponent<CanvasGroup>());
        map.locationWindow = window;

        Kit.Button("MapButton", hud, "Карта", () => { AudioManager.Instance?.PlayUI_ClickNormal(); map.ToggleMap(); });
        var banner = Kit.Ui("Notification", canvas, typeof(HUDNotificationUI)).GetComponent<HUDNotificationUI>();
        banner.notificationText = Kit.Text("NotificationText", banner.transform);
        banner.openMapButton = Kit.Button("OpenMap", banner.transform, "Открыть карту");

        var squad = EngineHost.CreatePrefab("Squad", typeof(RectTransform), typeof(SquadInventory), typeof(ExpeditionSquad));
        var line = EngineHost.CreatePrefab("RouteLine", typeof(RectTransform), typeof(Image));
        line.GetComponent<Image>().sprite = Kit.Blank(64, 8);
        var squadHud = Kit.Ui("SquadHUD", squad.transform);
        squad.GetComponent<ExpeditionSquad>().Set("uiLinePrefab", line).Set("hudContainerObject", squadHud)
            .Set("squadNameText", Kit.Text("SquadName", squadHud.transform)).Set("arrivalTimerText", Kit.Text("Timer", squadHud.transform))
            .Set("rewardPrefab", reward).Set("inventoryContainer", Kit.Ui("Cargo", squadHud.transform).transform).Set("resourceDatabase", database);
        Kit.Obj("ExpeditionManager", null, typeof(ExpeditionManager)).GetComponent<ExpeditionManager>()
            .Set("squadPrefab", squad).Set("mapSquadsContainer", squads.transform).mainBaseLocation = home;
    }
}
