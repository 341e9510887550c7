/*
 * Builds the gameplay scene in code: camera, parallax background, 2D light, starting stock,
 * placement grid, audio, state managers, the starting rooms and crew, and a canvas with HUD,
 * windows, shop, tooltip and map. Build fixes the order of the steps. BuildResources must fill the
 * static res and database first, because Cost, the room prefabs, the resource panel and the hire
 * list all read them. RoomPrefabs then makes every prefab once, BuildWorld places copies of five
 * of them, and BuildCanvas passes the same building list to the shop that GameManager's objectives
 * point into.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// The "GameplayScene": the moon base with its managers, rooms, crew, HUD, shop, map and windows,
/// built in code with blank placeholder art and silent clips.
/// </summary>
public static class GameplayScene
{
    /// <summary>
    /// World size of one grid cell. Rooms are two cells wide and one high, so a room collider is 8
    /// by 4 units, and BuildWorld multiplies its cell coordinates by this value.
    /// </summary>
    public const float Cell = 4f;

    /// <summary>
    /// Resource assets keyed by type, filled by BuildResources. Cost indexes this dictionary, so
    /// calling Cost before BuildResources throws a NullReferenceException, and asking for a type
    /// the table lacks throws a KeyNotFoundException.
    /// </summary>
    static Dictionary<ResourceType, ResourceData> res;
    /// <summary>
    /// Holds the same ResourceData assets as res. Rooms, the resource panel, the shop and the map
    /// all receive this one instance.
    /// </summary>
    static ResourceDatabase database;

    /// <summary>
    /// Wraps a shared asset in a cost entry. For example, Cost(ResourceType.Regolith, 10) is ten
    /// regolith that refers to the very ResourceData the HUD row for regolith shows.
    /// </summary>
    static ResourceCost Cost(ResourceType type, int amount) => new ResourceCost { Resource = res[type], Amount = amount };

    /// <summary>
    /// The order matters. Resources come first, and RoomPrefabs must be constructed before
    /// BuildCanvas, whose hire list reads the static RoomPrefabs.PioneerPrefab.
    /// </summary>
    public static void Build()
    {
        BuildResources();
        var camera = Kit.Obj("Main Camera", null, typeof(Camera), typeof(CameraController));
        camera.tag = "MainCamera";
        // x = 4 is the middle of the hub, which spans x 0 to 8. An orthographic size of 8 shows 16
        // world units vertically. z = -10 keeps the camera in front of the rooms at z = 0.
        camera.transform.position = new Vector3(4, 0, -10);
        camera.GetComponent<Camera>().orthographicSize = 8f;

        var background = Kit.Obj("Background", null, typeof(SpriteRenderer), typeof(ParallaxBackground));
        // z = 10 puts the background behind the rooms at z = 0, centred on the camera's x.
        background.transform.position = new Vector3(4, 0, 10);
        background.GetComponent<SpriteRenderer>().sprite = Kit.Blank(1000, 1500);
        // The light is kept in a variable so DayManager can be given it below.
        var light = Kit.Obj("Global Light 2D", null, typeof(Light2D)).GetComponent<Light2D>();

        // Starting stock for five of the six resource types; rare earth metals are not listed.
        Kit.Obj("MainBase", null, typeof(MainBaseInventory)).GetComponent<MainBaseInventory>().Set("startingResources", new List<StartingResource>
        {
            new StartingResource { Resource = ResourceType.Electricity, Amount = 20 },
            new StartingResource { Resource = ResourceType.Food, Amount = 60 },
            new StartingResource { Resource = ResourceType.Ice, Amount = 30 },
            new StartingResource { Resource = ResourceType.Regolith, Amount = 40 },
            new StartingResource { Resource = ResourceType.Titanium, Amount = 5 },
        });

        var grid = Kit.Obj("GridPlacementManager", null, typeof(GridPlacementManager)).GetComponent<GridPlacementManager>();
        // Uses the same cell size BuildWorld positions rooms with, so placed rooms and built rooms
        // share one grid.
        grid.Set("cellSize", Cell);
        grid.Set("validZoneVisualPrefab", EngineHost.CreatePrefab("ZoneMarker", typeof(SpriteRenderer)));
        Kit.Obj("RuntimeGridRenderer", null, typeof(RuntimeGridRenderer));
        BuildAudio();
        var state = Kit.Obj("GameStateManager", null, typeof(GameStateManager)).GetComponent<GameStateManager>();
        var game = Kit.Obj("GameManager", null, typeof(GameManager)).GetComponent<GameManager>();
        var day = Kit.Obj("DayManager", null, typeof(DayManager)).GetComponent<DayManager>();
        // DayManager receives the global light created above.
        day.Set("globalBaseLight2D", light);

        // Constructing RoomPrefabs creates every prefab asset and sets the static PioneerPrefab.
        // Buildings then wraps six of them as BuildingData; the hub is not among them.
        var prefabs = new RoomPrefabs();
        var buildings = prefabs.Buildings();
        BuildWorld(prefabs);
        BuildCanvas(state, game, day, buildings);
        // The win objectives are two mines and one relay. First picks the BuildingData whose
        // Prefab is that exact prefab object, and it throws if Buildings has no such entry.
        game.Set("targetBuildings", new List<ConstructionObjective>
        {
            new ConstructionObjective { buildingData = buildings.First(b => b.Prefab == prefabs.Mine), requiredCount = 2 },
            new ConstructionObjective { buildingData = buildings.First(b => b.Prefab == prefabs.Relay), requiredCount = 1 },
        });
    }

    /// <summary>
    /// Creates one ResourceData asset per table entry, each with a blank 32 by 32 icon. It then
    /// creates the database from them. A second call replaces res wholesale, so Cost only ever
    /// hands out assets from the latest call.
    /// </summary>
    static void BuildResources()
    {
        // Display name, description and colour for each type. The display name also names the
        // asset.
        var names = new Dictionary<ResourceType, (string name, string about, Color color)>
        {
            [ResourceType.Electricity] = ("Электричество", "Питает оборудование базы.", new Color(1f, 0.9f, 0.3f)),
            [ResourceType.Food] = ("Провиант", "Рацион экипажа.", new Color(0.4f, 0.8f, 0.4f)),
            [ResourceType.Ice] = ("Лёд", "Вода и кислород.", new Color(0.6f, 0.85f, 1f)),
            [ResourceType.Regolith] = ("Реголит", "Лунный грунт для строительства.", Color.grey),
            [ResourceType.Titanium] = ("Титан", "Прочный металл.", Color.white),
            [ResourceType.RareEarthMetals] = ("Редкие металлы", "Ценная добыча экспедиций.", new Color(1f, 0.84f, 0f)),
        };
        res = new Dictionary<ResourceType, ResourceData>();
        foreach (var pair in names)
        {
            var data = Kit.Asset<ResourceData>(pair.Value.name);
            data.Type = pair.Key;
            data.DisplayName = pair.Value.name;
            data.Description = pair.Value.about;
            data.DisplayColor = pair.Value.color;
            data.Icon = Kit.Blank(32, 32);
            res[pair.Key] = data;
        }
        // The database gets the same six assets that Cost and the HUD use.
        database = Kit.Asset<ResourceDatabase>("ResourceDatabase").Set("allResources", res.Values.ToList());
    }

    /// <summary>
    /// Makes one silent clip of the given length. pitchMin and pitchMax are both 1, so the clip
    /// always plays at unchanged pitch.
    /// </summary>
    static AudioData Sound(string name, float seconds, float volume = 0.8f) => new AudioData
    {
        soundName = name, clips = new[] { Kit.Silence(name, seconds) }, volume = volume, pitchMin = 1f, pitchMax = 1f,
    };

    /// <summary>
    /// Sets up the AudioManager. It routes to the kit's mixer groups and gets two silent playlists,
    /// one for normal weather and one for storms, a looping sound per room type and a one-second
    /// clip per named event.
    /// </summary>
    static void BuildAudio()
    {
        var audio = Kit.Obj("AudioManager", null, typeof(AudioManager)).GetComponent<AudioManager>();
        audio.Set("mainMixer", Kit.Mixer).Set("sfxGroup", Kit.SfxGroup).Set("musicGroup", Kit.MusicGroup);
        audio.Set("normalPlaylists", new[] { Kit.Silence("MoonDust", 30f), Kit.Silence("QuietCrater", 30f) });
        audio.Set("stormPlaylists", new[] { Kit.Silence("SolarWind", 30f), Kit.Silence("Flare", 30f) });
        var loops = new List<AudioManager.RoomAudioSetting>();
        // Seven room types each get a five-second loop at volume 0.5. Width 2 and height 1 match
        // the two-by-one cell footprint Make gives every room.
        foreach (var type in new[] { RoomType.Hub, RoomType.ManualGenerator, RoomType.Greenhouse, RoomType.IceGenerator, RoomType.RegolithMine, RoomType.StoryArtifactCore, RoomType.ReconHeadquarters })
            loops.Add(new AudioManager.RoomAudioSetting { roomType = type, audioData = Sound("Loop_" + type, 5f, 0.5f), width = 2, height = 1 });
        audio.Set("roomSoundsSettings", loops);
        // Each string is passed to Set as the field to fill and is also used as the clip's name.
        foreach (var field in new[] { "buttonClickNormal", "buttonClickSpeed", "pioneerDragStart", "pioneerDropOnRoom", "roomBuild", "roomDemolish",
            "roomUpgrade", "expeditionReturn", "expeditionDeath", "newDayStart", "solarStormStart", "solarStormEnd", "crisisWarning", "taskSuccess", "gameVictory", "gameOver" })
            audio.Set(field, Sound(field, 1f));
    }

    /// <summary>The rooms of the starting base, its crew, and the room that seats them.</summary>
    static void BuildWorld(RoomPrefabs prefabs)
    {
        // x and y are cell coordinates, so (2, -1) becomes world (8, -4, 0). The collider offset
        // makes the pivot the room's lower-left corner. As a result the hub spans x 0 to 8, the
        // generator 8 to 16 and the greenhouse -8 to 0, with the ice generator and mine in the row
        // below.
        RoomBase Place(GameObject prefab, string name, int x, int y)
        {
            var room = Object.Instantiate(prefab, new Vector3(x * Cell, y * Cell, 0), Quaternion.identity);
            room.name = name;
            return room.GetComponent<RoomBase>();
        }
        // Five rooms start in the base. Relay and Headquarters exist only as prefabs for later
        // building.
        var hub = Place(prefabs.Hub, "Hub", 0, 0);
        var generator = Place(prefabs.Generator, "Generator", 2, 0);
        var greenhouse = Place(prefabs.Greenhouse, "Greenhouse", -2, 0);
        Place(prefabs.IceGen, "IceGen", 0, -1);
        var mine = Place(prefabs.Mine, "Mine", 2, -1);

        var crew = Kit.Obj("StartingCrew", null, typeof(StartingCrew)).GetComponent<StartingCrew>();
        // Spawns a pioneer at the room's pivot, names it and gives it exactly one role. It appends
        // the room and the pioneer to StartingCrew's two lists together, so rooms[i] is the room
        // for pioneers[i].
        void Seat(RoomBase room, string name, PioneerRole role)
        {
            var pioneer = Object.Instantiate(prefabs.Pioneer, room.transform.position, Quaternion.identity).GetComponent<PioneerBase>();
            pioneer.name = name;
            pioneer.Set("displayName", name);
            pioneer.Roles = new List<PioneerRole> { role };
            crew.rooms.Add(room);
            crew.pioneers.Add(pioneer);
        }
        // The hub appears twice in the room list, once for each pioneer seated there.
        Seat(hub, "Алексей", PioneerRole.Scout);
        Seat(hub, "Мария", PioneerRole.Agronomist);
        Seat(generator, "Иван", PioneerRole.Electrician);
        Seat(greenhouse, "Пётр", PioneerRole.Miner);
        Seat(mine, "Ольга", PioneerRole.Miner);
    }

    /// <summary>
    /// Builds all UI under one Canvas: HUD buttons, clock and speed toggles, objective text and
    /// resource rows, three hidden windows, then the shop, tooltip and map.
    /// </summary>
    static void BuildCanvas(GameStateManager state, GameManager game, DayManager day, List<BuildingData> buildings)
    {
        var canvas = Kit.Ui("Canvas", null, typeof(Canvas), typeof(CameraToCanvasBinder));
        var c = canvas.transform;
        var hud = Kit.Ui("HUD", c).transform;

        // The null-conditional call means that when AudioManager.Instance is null the click just
        // plays no sound.
        var clickSound = new System.Action(() => AudioManager.Instance?.PlayUI_ClickNormal());
        Kit.Button("Pause", hud, "Пауза", () => { clickSound(); state.SwitchToPause(); AudioManager.Instance.SetPauseAudio(true); });
        Kit.Button("Resume", hud, "Продолжить", () => { clickSound(); state.SwitchToGameplay(); AudioManager.Instance.SetPauseAudio(false); });
        Kit.Button("MenuButton", hud, "Меню", () => { clickSound(); state.SwitchToMainMenu(); });

        var time = Kit.Ui("Time", hud, typeof(HUDTimeUI)).GetComponent<HUDTimeUI>();
        var speedPanel = Kit.Ui("SpeedPanel", time.transform, typeof(ToggleGroup));
        var group = speedPanel.GetComponent<ToggleGroup>();
        // Four toggles share one ToggleGroup. Index 0 is pause, 1 normal, 2 double and 3 triple
        // speed, as wired into HUDTimeUI below.
        var speeds = Enumerable.Range(0, 4).Select(i => Kit.Toggle("Speed" + i, speedPanel.transform, group)).ToList();
        // The sound plays only when a toggle turns on. A switch fires the old toggle with false
        // and the new one with true, so one click sound plays per change.
        foreach (var t in speeds) t.onValueChanged.AddListener(on => { if (on) AudioManager.Instance?.PlayUI_ClickSpeed(); });
        var clock = Kit.Image("Clock", time.transform);
        time.Set("dayCountText", Kit.Text("DayText", time.transform)).Set("digitalTimeText", Kit.Text("ClockText", time.transform))
            .Set("clockHourHandRect", Kit.Ui("HourHand", clock.transform).transform)
            .Set("pauseToggle", speeds[0]).Set("normalSpeedToggle", speeds[1]).Set("doubleSpeedToggle", speeds[2]).Set("tripleSpeedToggle", speeds[3]);

        game.Set("screenObjectivesTextMesh", Kit.Text("Objectives", hud));
        var panel = Kit.Ui("Resources", hud, typeof(ResourcesUIPanel)).GetComponent<ResourcesUIPanel>().Set("resourceDatabase", database);
        // One row per key in res, six in all. Each row tracks its type and has its own icon, name
        // and count fields.
        foreach (var type in res.Keys)
        {
            var cell = Kit.Ui("Res_" + type, panel.transform, typeof(ResourceUIElement)).GetComponent<ResourceUIElement>();
            cell.Set("trackedType", type).Set("iconImage", Kit.Image("Icon", cell.transform))
                .Set("nameText", Kit.Text("Name", cell.transform)).Set("countText", Kit.Text("Count", cell.transform));
        }

        var windows = Kit.Ui("Windows", c).transform;
        // Adds a child of Windows holding one text. When closeName is given it also adds a close
        // button that only deactivates the window. The window itself starts inactive.
        GameObject Window(string name, string textName, string closeName)
        {
            var w = Kit.Ui(name, windows);
            Kit.Text(textName, w.transform);
            if (closeName != null) Kit.Button(closeName, w.transform, "Закрыть", () => w.SetActive(false));
            w.SetActive(false);
            return w;
        }
        var victory = Window("VictoryWindow", "VictoryText", null);
        // Passing true includes inactive children. The window was just deactivated, so without it
        // the lookup would return null.
        game.Set("victoryWindowObject", victory).Set("victoryResultTextMesh", victory.GetComponentInChildren<TMP_Text>(true));
        // The victory and game-over windows get no close button; only the expedition-loss window
        // can be closed by the player.
        game.Set("gameOverWindowObject", Window("GameOverWindow", "GameOverText", null));
        game.Set("expeditionNotificationWindowObject", Window("ExpeditionLossWindow", "LossText", "LossClose"));

        // The shop gets the same building list the objectives were picked from, and the hire
        // offers built by Pioneers.
        ShopScene.Build(c, database, buildings, Pioneers());
        // The tooltip is created before the map because MapScene.Build receives it.
        var tooltip = Kit.Ui("Tooltip", c, typeof(CanvasGroup), typeof(TooltipUI)).GetComponent<TooltipUI>();
        tooltip.Set("infoText", Kit.Text("TooltipText", tooltip.transform));
        MapScene.Build(c, hud, day, tooltip, database, res);
    }

    /// <summary>
    /// Builds four hire offers, each its own asset with one role and a blank 64 by 64 icon. Each
    /// uses RoomPrefabs.PioneerPrefab, which is null until a RoomPrefabs has been constructed.
    /// </summary>
    static List<PioneerHireData> Pioneers()
    {
        PioneerHireData Hire(PioneerRole role, params ResourceCost[] cost)
        {
            var data = Kit.Asset<PioneerHireData>("Hire_" + role);
            data.Roles = new List<PioneerRole> { role };
            data.HireCost = cost.ToList();
            data.DefaultIcon = Kit.Blank(64, 64);
            data.PioneerPrefab = RoomPrefabs.PioneerPrefab;
            return data;
        }
        // Every hire costs five food. The miner also costs two regolith, and the electrician two
        // electricity.
        return new List<PioneerHireData>
        {
            Hire(PioneerRole.Scout, Cost(ResourceType.Food, 5)),
            Hire(PioneerRole.Miner, Cost(ResourceType.Food, 5), Cost(ResourceType.Regolith, 2)),
            Hire(PioneerRole.Electrician, Cost(ResourceType.Food, 5), Cost(ResourceType.Electricity, 2)),
            Hire(PioneerRole.Agronomist, Cost(ResourceType.Food, 5)),
        };
    }

    /// <summary>The prefabs of the rooms, the pioneer and the hub's proxy, made as assets.</summary>
    public class RoomPrefabs
    {
        /// <summary>
        /// Static so the static Pioneers method can reach the prefab without an instance. Each new
        /// RoomPrefabs overwrites it.
        /// </summary>
        public static GameObject PioneerPrefab;
        public readonly GameObject Hub, Generator, Greenhouse, IceGen, Mine, Relay, Headquarters, Pioneer;
        /// <summary>
        /// A single popup prefab handed to every room as its resourcePopupPrefab.
        /// </summary>
        readonly GameObject popup;

        /// <summary>
        /// The popup and pioneer are made first because Make passes the popup to every room. The
        /// proxy is made before the hub, which references it. Cost and database are read here, so
        /// BuildResources must already have run.
        /// </summary>
        public RoomPrefabs()
        {
            popup = EngineHost.CreatePrefab("ResourcePopup", typeof(RectTransform), typeof(CanvasGroup), typeof(WorldResourcePopup));
            popup.GetComponent<WorldResourcePopup>().Set("amountText", Kit.Text("Amount", popup.transform)).Set("resourceIcon", Kit.Image("Icon", popup.transform));
            Pioneer = PioneerPrefab = MakePioneer();

            var proxy = EngineHost.CreatePrefab("HubProxy", typeof(BoxCollider2D), typeof(Room_HubResourceProxy));
            // The proxy covers two by one cells, the same footprint as a room.
            proxy.GetComponent<Room_HubResourceProxy>().Set("widthInCells", 2).Set("heightInCells", 1);

            // Capacity 6 with no construction cost. Because Make treats Room_Hub as making
            // nothing, its levels 2 and 3 raise capacity to 7 and 8 while keeping 0 per tick every
            // 10 seconds.
            Hub = Make<Room_Hub>("Hub", "Центральный хаб", RoomType.Hub, 6, Settings(ResourceType.Ice, PioneerRole.Scout, 0, 10f, storm: true), true, true);
            Hub.GetComponent<Room_Hub>().Set("isHubRoom", true).Set("foodConsumptionPerPioneer", 1).Set("iceConsumptionPerTick", 2)
                .Set("resourceProxyPrefab", proxy.GetComponent<Room_HubResourceProxy>());
            // Traced through Make's level table: base 2 electricity per 10 s, level 2 gives 3 per
            // 8 s, level 3 gives 4 per 6 s, and capacity goes 2, 3, 4.
            Generator = Make<Room_Generator>("Generator", "Генератор", RoomType.ManualGenerator, 2,
                Settings(ResourceType.Electricity, PioneerRole.Electrician, 2, 10f, storm: true), false, true, Cost(ResourceType.Regolith, 10));
            // The only prefab that consumes a resource: one electricity per tick. The other rooms
            // keep Settings' default consumption of 0.
            Greenhouse = Make<Room_GreenHouse>("Greenhouse", "Теплица", RoomType.Greenhouse, 2,
                Settings(ResourceType.Food, PioneerRole.Agronomist, 3, 12f, ResourceType.Electricity, 1), false, true,
                Cost(ResourceType.Regolith, 15), Cost(ResourceType.Electricity, 5));
            // No storm flag, so the ice generator keeps the default of not working in storms.
            IceGen = Make<Room_IceGen>("IceGen", "Ледогенератор", RoomType.IceGenerator, 2,
                Settings(ResourceType.Ice, PioneerRole.Electrician, 2, 10f), true, true, Cost(ResourceType.Regolith, 10), Cost(ResourceType.Titanium, 2));
            Mine = Make<Room_Mine>("Mine", "Шахта", RoomType.RegolithMine, 3,
                Settings(ResourceType.Regolith, PioneerRole.Miner, 2, 15f, storm: true), false, true, Cost(ResourceType.Electricity, 5));
            // With capacity 1 and produces false, the relay serves the one-relay objective that
            // Build sets.
            Relay = Make<Room_MissionObj>("Relay", "Ретранслятор", RoomType.StoryArtifactCore, 2,
                Settings(ResourceType.RareEarthMetals, PioneerRole.Electrician, 1, 30f, storm: true), false, false,
                Cost(ResourceType.Regolith, 20), Cost(ResourceType.Titanium, 5));
            Headquarters = Make<Room_IntelligenceHeadquarters>("Headquarters", "Штаб разведки", RoomType.ReconHeadquarters, 3,
                Settings(ResourceType.Electricity, PioneerRole.Scout, 1, 20f, storm: true), false, true, Cost(ResourceType.Regolith, 10));
        }

        /// <summary>
        /// Each call creates new BuildingData assets named after their prefabs. DisplayName is read
        /// from the room component, so it relies on Make having set displayName.
        /// </summary>
        public List<BuildingData> Buildings()
        {
            BuildingData Data(GameObject prefab, PlacementZone zone, string about)
            {
                var data = Kit.Asset<BuildingData>(prefab.name);
                data.Prefab = prefab;
                data.DisplayName = prefab.GetComponent<RoomBase>().DisplayName;
                data.Description = about;
                data.AllowedZone = zone;
                data.DefaultIcon = Kit.Blank(64, 64);
                return data;
            }
            return new List<BuildingData>
            {
                Data(Generator, PlacementZone.OnlySurface, "Вырабатывает электричество. Работает и в бурю."),
                Data(Greenhouse, PlacementZone.OnlySurface, "Выращивает провиант, потребляет электричество."),
                Data(IceGen, PlacementZone.OnlyUnderground, "Автоматически добывает лёд."),
                Data(Mine, PlacementZone.OnlyUnderground, "Добывает реголит."),
                Data(Relay, PlacementZone.Any, "Сюжетная постройка: ретранслятор."),
                Data(Headquarters, PlacementZone.Any, "Формирует отряды для экспедиций."),
            };
        }

        /// <summary>
        /// With the defaults, the consumed type is electricity at 0 per tick, meaning nothing is
        /// consumed, and the room does not work in storms unless storm is true.
        /// </summary>
        static ProductionSettings Settings(ResourceType made, PioneerRole role, int amount, float tick,
            ResourceType consumed = ResourceType.Electricity, int consumption = 0, bool storm = false) => new ProductionSettings
        {
            Resource = made, RequiredRole = role, BaseAmountPerTick = amount, BaseTickDuration = tick,
            ConsumedResourceType = consumed, ResourceConsumptionPerTick = consumption, DoesWorkInStorm = storm,
        };

        /// <summary>
        /// Builds one room prefab with sprite, collider, the room component T and an audio emitter.
        /// It adds seats, a production point, two upgrade levels, and for non-hub rooms a progress
        /// bar and hidden demolish button. Every room also gets an upgrade button.
        /// </summary>
        GameObject Make<T>(string name, string display, RoomType type, int capacity, ProductionSettings settings,
            bool automation, bool produces, params ResourceCost[] cost) where T : RoomBase
        {
            var go = EngineHost.CreatePrefab(name, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(T), typeof(RoomAudioEmitter));
            // The 800 by 400 sprite has the same 2:1 ratio as the two-by-one-cell collider.
            go.GetComponent<SpriteRenderer>().sprite = Kit.Blank(800, 400, 0f);
            var box = go.GetComponent<BoxCollider2D>();
            box.size = new Vector2(2 * Cell, Cell);
            // The 8 by 4 box with offset (4, 2) covers x 0 to 8 and y 0 to 4 from the pivot. This
            // offset, the box centre, is also the point Host.Show reports for each room.
            box.offset = new Vector2(Cell, Cell / 2);
            go.GetComponent<RoomAudioEmitter>().Set("roomType", type);
            // A seat for each pioneer the largest level holds, spread over the room's width.
            var seats = Enumerable.Range(0, capacity + 2).Select(i => Kit.Obj("Seat" + i, go.transform).At((i + 0.5f) * 2 * Cell / (capacity + 2), 0.5f).transform).ToList();
            bool makes = typeof(T) != typeof(Room_Hub); // the hub makes nothing: its levels raise its capacity only

            var room = go.GetComponent<T>();
            // Level 2 costs 10 regolith and level 3 costs 15 regolith plus 2 titanium. Capacity
            // rises by 1 and then 2. Rooms that make something also gain 1 and then 2 per tick,
            // with tick time scaled by 0.8 and then 0.6; for a 15 s mine that is 12 s and then 9
            // s.
            room.Set("displayName", display).Set("maxCapacity", capacity).Set("pioneerSeatPoints", seats)
                .Set("widthInCells", 2).Set("heightInCells", 1).Set("canProduceResources", produces).Set("allowAutomation", automation)
                .Set("productionSettings", settings).Set("constructionCost", cost.ToList())
                .Set("resourceDatabase", database).Set("resourcePopupPrefab", popup)
                .Set("productionSpawnPoint", Kit.Obj("ProductionPoint", go.transform).At(Cell, Cell).transform)
                .Set("upgradeSettings", new UpgradeSettings
                {
                    LevelConfigs = new List<LevelConfig>
                    {
                        new LevelConfig { LevelNumber = 2, UpgradeCost = new List<ResourceCost> { Cost(ResourceType.Regolith, 10) },
                            MaxCapacity = capacity + 1, AmountPerTick = settings.BaseAmountPerTick + (makes ? 1 : 0), BaseTickDuration = settings.BaseTickDuration * (makes ? 0.8f : 1f) },
                        new LevelConfig { LevelNumber = 3, UpgradeCost = new List<ResourceCost> { Cost(ResourceType.Regolith, 15), Cost(ResourceType.Titanium, 2) },
                            MaxCapacity = capacity + 2, AmountPerTick = settings.BaseAmountPerTick + (makes ? 2 : 0), BaseTickDuration = settings.BaseTickDuration * (makes ? 0.6f : 1f) },
                    },
                });

            if (makes)
            {
                // The bar sits at (4, 4.3), just above the room's top middle. The demolish button
                // sits at the top-left corner and starts hidden; the upgrade button below sits at
                // the top-right.
                var bar = Kit.Obj("ProgressBar", go.transform, typeof(Slider), typeof(RoomProgressBarUI)).At(Cell, Cell + 0.3f);
                bar.GetComponent<RoomProgressBarUI>().Set("visualContainer", Kit.Obj("Fill", bar.transform));
                var demolish = Kit.Obj("DemolishButton", go.transform, typeof(Image), typeof(Button), typeof(RoomDemolishButton)).At(0.5f, Cell - 0.5f);
                Kit.Text("Label", demolish.transform, "Снести");
                demolish.SetActive(false);
                room.Set("demolishButtonObject", demolish);
            }
            var upgrade = Kit.Obj("UpgradeButton", go.transform, typeof(Image), typeof(Button), typeof(RoomUpgradeButton)).At(2 * Cell - 0.5f, Cell - 0.5f);
            Kit.Text("Label", upgrade.transform, "Улучшить");
            return go;
        }

        /// <summary>
        /// The root body is on layer 8, with a 1 by 2 collider whose offset (0, 1) spans the feet
        /// up to y 2. Under it sits a Ragdoll child of ten bone bodies on layer 9, and a name text
        /// above the head at y 2.4.
        /// </summary>
        static GameObject MakePioneer()
        {
            var go = EngineHost.CreatePrefab("Pioneer", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Pioneer_Custom), typeof(PioneerProceduralAnimator));
            go.layer = 8;
            var box = go.GetComponent<BoxCollider2D>();
            box.size = new Vector2(1f, 2f);
            box.offset = new Vector2(0f, 1f);
            var ragdoll = Kit.Obj("Ragdoll", go.transform);
            var bones = new Dictionary<string, Vector2>
            {
                ["torso"] = new Vector2(0, 1.1f), ["head"] = new Vector2(0, 1.8f),
                ["left_upperarm"] = new Vector2(-0.35f, 1.4f), ["left_forearm"] = new Vector2(-0.35f, 1.0f),
                ["right_upperarm"] = new Vector2(0.35f, 1.4f), ["right_forearm"] = new Vector2(0.35f, 1.0f),
                ["left_thigh"] = new Vector2(-0.15f, 0.6f), ["left_calf"] = new Vector2(-0.15f, 0.2f),
                ["right_thigh"] = new Vector2(0.15f, 0.6f), ["right_calf"] = new Vector2(0.15f, 0.2f),
            };
            // Stays null if the table has no "torso" key.
            Rigidbody2D torso = null;
            foreach (var bone in bones)
            {
                var b = Kit.Obj(bone.Key, ragdoll.transform, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer)).At(bone.Value.x, bone.Value.y);
                b.layer = 9;
                b.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.4f);
                b.GetComponent<SpriteRenderer>().sprite = Kit.Blank(30, 40);
                if (bone.Key == "torso") torso = b.GetComponent<Rigidbody2D>();
            }
            // 1 << 8 = 256 selects only layer 8 and 1 << 9 = 512 only layer 9, matching the layers
            // set on the root and on the bones.
            go.GetComponent<Pioneer_Custom>().Set("ragdollContainer", ragdoll.transform).Set("torsoRigidbody", torso)
                .Set("nameTextMesh", Kit.Text("Name", go.transform).gameObject.At(0, 2.4f).GetComponent<TMP_Text>())
                .Set("rootLayer", (LayerMask)(1 << 8)).Set("ragdollLayer", (LayerMask)(1 << 9))
                .Set("CustomRoles", new List<PioneerRole>());
            return go;
        }
    }
}
