using UnityEngine;
using System.Collections.Generic;
using UnityEngine.InputSystem;

/// <summary>
/// Owns the occupied-cell set and the list of registered rooms; every placement check, zone marker
/// and demolition reads these two, so they must change together.
/// </summary>
public class GridPlacementManager : MonoBehaviour
{
    /// <summary>
    /// Singleton: a second instance destroys its own GameObject in Awake and leaves the first one
    /// registered.
    /// </summary>
    public static GridPlacementManager Instance { get; private set; }

    [Header("Параметры сетки")]
    [SerializeField] private float cellSize = 1f;
    
    [Header("Разделение мира (Ось Y)")]
    [SerializeField] private float surfaceBoundaryY = 0f;

    /// <summary>
    /// A cell is occupied if any room covers it; a room at origin (2,1) sized 3x2 fills x 2..4, y
    /// 1..2.
    /// </summary>
    private HashSet<Vector2Int> occupiedCells = new HashSet<Vector2Int>();
    private List<RoomBase> spawnedRooms = new List<RoomBase>();
    private Camera mainCamera;
    
    // Состояние проекции размещения
    private BuildingData currentBuildingData;
    private GameObject previewInstance;
    private SpriteRenderer[] previewRenderers;
    private RoomBase previewRoomComponent;

    [Header("Визуализация зон застройки")]
    [SerializeField] private GameObject validZoneVisualPrefab;
    private List<GameObject> activeZoneVisuals = new List<GameObject>();

    /// <summary>
    /// Grid limits taken from the camera bounds plus a two-cell margin; min is inclusive, max is
    /// exclusive in every check.
    /// </summary>
    private int minGridX;
    private int maxGridX;
    private int minGridY;
    private int maxGridY;

    public float CellSize => cellSize;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // Taken once here; the snapping math later assumes this camera is still the one rendering.
        mainCamera = Camera.main;
    }

    private void Update()
    {
        // Если режим строительства активен - процессим позицию курсора
        if (previewInstance != null)
        {
            UpdatePreviewPosition();
        }
    }

    private void Start()
    {
        // 0. Поиск границ камеры для ограничения поля зрения зон застройки
        CameraController cam = Object.FindFirstObjectByType<CameraController>();
        if (cam != null)
        {
            // With cellSize 1 and MinBounds.x -50 this gives -52; MaxBounds.x 50 gives 52. Without
            // a CameraController all four stay 0, so CanPlaceBuilding rejects every cell.
            minGridX = Mathf.FloorToInt(cam.MinBounds.x / cellSize) - 2;
            maxGridX = Mathf.CeilToInt(cam.MaxBounds.x / cellSize) + 2;
            minGridY = Mathf.FloorToInt(cam.MinBounds.y / cellSize) - 2;
            maxGridY = Mathf.CeilToInt(cam.MaxBounds.y / cellSize) + 2;
        }

        // 1. Находим и регистрируем в сетке все уже размещенные (стартовые) модули
        RoomBase[] existingRooms = Object.FindObjectsByType<RoomBase>(FindObjectsSortMode.None);
        foreach (RoomBase room in existingRooms)
        {
            // The room's transform position is taken as the lower-left corner of its footprint,
            // matching GridToWorld.
            Vector2Int origin = WorldToGrid(room.transform.position);
            RegisterExistingRoom(room, origin);
        }
    }

    /**
     * Регистрация уже находящегося на сцене модуля в сетке
     */
    public void RegisterExistingRoom(RoomBase room, Vector2Int origin)
    {
        // Guards against registering a room twice, which would add it twice to spawnedRooms.
        if (spawnedRooms.Contains(room)) return;

        room.SetupGridOrigin(origin);
        spawnedRooms.Add(room);

        for (int x = 0; x < room.WidthInCells; x++)
        {
            for (int y = 0; y < room.HeightInCells; y++)
            {
                Vector2Int cell = new Vector2Int(origin.x + x, origin.y + y);
                occupiedCells.Add(cell);
            }
        }
    }

    /**
     * Запуск процесса установки (с появлением призрака)
     */
    public void StartPlacement(BuildingData data)
    {
        // Если что-то уже выбрано - удаляем старое превью
        if (previewInstance != null)
        {
            // Only the object is destroyed here; the fields are overwritten below, or stay stale
            // if data is rejected next.
            Destroy(previewInstance);
        }

        // Returning here leaves any old zone markers and state untouched.
        if (data == null || data.RoomComponent == null) return;

        currentBuildingData = data;
        previewInstance = Instantiate(data.Prefab);
        previewRoomComponent = previewInstance.GetComponent<RoomBase>();

        // Отключаем физику в превью, чтобы оно не сталкивалось с ландшафтом/игроком
        if (previewInstance.TryGetComponent<Rigidbody2D>(out Rigidbody2D rb))
        {
            // Without removing the body, the ghost would push against or be pushed by physics
            // while it follows the cursor.
            Destroy(rb);
        }

        // Ищем все визуальные SpriteRenderer в префабе для подкрашивания
        previewRenderers = previewInstance.GetComponentsInChildren<SpriteRenderer>();
        
        // ПОДСВЕЧИВАЕМ ЗОНЫ ЗАСТРОЙКИ!
        ShowValidBuildZones(data.AllowedZone);
        
        UpdatePreviewPosition();
    }

    /**
     * Обновление позиции и цвета призрака
     */
    private void UpdatePreviewPosition()
    {
        // Also stops here after ClearPreview, so a click in the same frame cannot place twice.
        if (Mouse.current == null || previewRoomComponent == null) return;

        // Мировые координаты мыши
        Vector3 mousePos = mainCamera.ScreenToWorldPoint(Mouse.current.position.ReadValue());
        mousePos.z = 0f;

        // Математика сетки: привязка к ячейке
        Vector2Int gridPos = WorldToGrid(mousePos);
        Vector3 snappedPos = GridToWorld(gridPos);

        // Обновляем позицию призрака
        previewInstance.transform.position = snappedPos;

        // Валидация размещения
        bool canPlace = CanPlaceBuilding(gridPos, currentBuildingData, previewRoomComponent);

        // Визуал: красим полноценно всю область модуля
        Color previewColor = canPlace ? new Color(0f, 1f, 0f, 0.5f) : new Color(1f, 0f, 0f, 0.5f);
        
        foreach (SpriteRenderer sr in previewRenderers)
        {
            sr.color = previewColor;
        }

        // ЛКМ - строительство
        if (Mouse.current.leftButton.wasReleasedThisFrame)
        {
            // Releasing the button on an invalid spot cancels the whole placement, not just this
            // click.
            if (canPlace && previewRoomComponent.CanBuildRoom())
            {
                // Строим в гриде
                PlaceBuilding(gridPos, currentBuildingData, previewRoomComponent);
            }
            else
            {
                // Отмена
                CancelPlacement();
            }
        }
    }

    /**
     * Проверка возможности размещения на сетке в указанных пределах
     */
    private bool CanPlaceBuilding(Vector2Int origin, BuildingData data, RoomBase room)
    {
        // A room must touch an existing room by an edge; diagonal contact does not count.
        bool isAdjacent = false;
        
        // Если на карте нет ни одного модуля - это первая стройка (например, в центре)
        if (spawnedRooms.Count == 0)
        {
            // With no rooms registered, the first building is allowed anywhere the other checks
            // pass.
            isAdjacent = true;
        }

        for (int x = 0; x < room.WidthInCells; x++)
        {
            for (int y = 0; y < room.HeightInCells; y++)
            {
                // Every footprint cell must pass bounds, occupancy and zone checks; one failure
                // rejects the whole room.
                Vector2Int cell = new Vector2Int(origin.x + x, origin.y + y);

                // 1. Проверка границ видимости камеры (не даем строить за невидимыми границами)
                if (cell.x < minGridX || cell.x >= maxGridX || cell.y < minGridY || cell.y >= maxGridY)
                {
                    return false;
                }

                // 2. В ячейке ничего не должно быть
                if (occupiedCells.Contains(cell))
                {
                    return false;
                }

                // 3. Проверка: находится ли клетка над или под поверхностью
                Vector3 worldCellPos = GridToWorld(cell);
                // The cell's lower-left corner decides the zone, so a cell whose bottom sits
                // exactly on the boundary counts as surface.
                if (data.AllowedZone == PlacementZone.OnlySurface && worldCellPos.y < surfaceBoundaryY) return false;
                if (data.AllowedZone == PlacementZone.OnlyUnderground && worldCellPos.y >= surfaceBoundaryY) return false;

                // 4. Проверка стыковки с существующими жилыми блоками (если еще не зацепились)
                if (!isAdjacent)
                {
                    if (occupiedCells.Contains(new Vector2Int(cell.x + 1, cell.y))) isAdjacent = true;
                    else if (occupiedCells.Contains(new Vector2Int(cell.x - 1, cell.y))) isAdjacent = true;
                    else if (occupiedCells.Contains(new Vector2Int(cell.x, cell.y + 1))) isAdjacent = true;
                    else if (occupiedCells.Contains(new Vector2Int(cell.x, cell.y - 1))) isAdjacent = true;
                }
            }
        }

        return isAdjacent;
    }

    /**
     * Фактическое создание и регистрация модуля
     */
    private void PlaceBuilding(Vector2Int origin, BuildingData data, RoomBase roomComponent)
    {
        // Играем звук строительства комнаты
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayBuild_Room();
        }

        // СНИМАЕМ СТОИМОСТЬ ПОСТРОЙКИ ИЗ БАНКА
        roomComponent.SpendConstructionResources();

        // Блокируем клетки сетки целиком
        for (int x = 0; x < roomComponent.WidthInCells; x++)
        {
            for (int y = 0; y < roomComponent.HeightInCells; y++)
            {
                occupiedCells.Add(new Vector2Int(origin.x + x, origin.y + y));
            }
        }

        // Размещаем жилой модуль (например, 3x2)
        Vector3 worldPos = GridToWorld(origin);
        // A separate instance is spawned; the preview is destroyed afterwards by ClearPreview.
        GameObject spawnedRoom = Instantiate(data.Prefab, worldPos, Quaternion.identity);
        
        if (spawnedRoom.TryGetComponent<RoomBase>(out RoomBase instantiatedRoom))
        {
            instantiatedRoom.SetupGridOrigin(origin);
            spawnedRooms.Add(instantiatedRoom);

            // Разблокируем кнопку сноса для нового обычного модуля
            instantiatedRoom.SetDemolishButtonActive(true);

            // ДИНАМИЧЕСКОЕ ОБНОВЛЕНИЕ ЗОН ЗАСТРОЙКИ:
            // 1. Если открыт магазин - обновляем при строительстве комнат
            if (ShopWindowUI.Instance != null && ShopWindowUI.Instance.gameObject.activeSelf)
            {
                // This redraw uses PlacementZone.Any, so markers no longer follow the allowed zone
                // of the building just chosen.
                ShowValidBuildZones();
            }
            // 2. Если маркеры отображаются - обновляем их позиции при строительстве комнат
            if (activeZoneVisuals.Count > 0)
            {
                // When the shop branch above already ran, this redraws the markers a second time.
                UpdateValidBuildZonesUI();
            }
        }
        
        // Сообщаем GameManager, что сетка изменилась: он обновит цели и численность
        GameManager.Instance.NotifyGridChanged();

        // Очищаем призрак
        ClearPreview();
    }

    /**
     * Отмена строительства и очистка призрака
     */
    private void CancelPlacement()
    {
        ClearPreview();
    }

    /// <summary>
    /// Resets all preview fields so Update stops calling UpdatePreviewPosition; zone markers are
    /// left in place.
    /// </summary>
    private void ClearPreview()
    {
        if (previewInstance != null)
        {
            Destroy(previewInstance);
        }
        
        currentBuildingData = null;
        previewInstance = null;
        previewRenderers = null;
        previewRoomComponent = null;
    }

    // Математика: Мировые координаты -> индексы сетки
    public Vector2Int WorldToGrid(Vector3 worldPos)
    {
        // Floor, not truncation, so negative coordinates map correctly: x = -0.3 with cellSize 1
        // gives cell -1, not 0.
        int x = Mathf.FloorToInt(worldPos.x / cellSize);
        int y = Mathf.FloorToInt(worldPos.y / cellSize);
        return new Vector2Int(x, y);
    }

    // Математика: Индексы сетки -> нижний левый угол ячейки в мировых координатах
    public Vector3 GridToWorld(Vector2Int gridPos)
    {
        // Returns the lower-left corner of the cell; add half a cell for its centre.
        float worldX = (gridPos.x * cellSize);
        float worldY = (gridPos.y * cellSize);
        return new Vector3(worldX, worldY, 0f);
    }
    
    private void OnDrawGizmos()
    {
        // Визуализация разделяющей границы (Сюрфейс / Поверхность)
        Gizmos.color = Color.red;
        Gizmos.DrawLine(new Vector3(-100, surfaceBoundaryY, 0), new Vector3(100, surfaceBoundaryY, 0));
    }

    /**
     * Показ голографических маркеров-плиток вокруг существующих комнат (возможных зон строительства)
     */
    public void ShowValidBuildZones(PlacementZone allowedZone)
    {
        ClearValidBuildZones();
        // Old markers are always cleared first, even when nothing new is shown.
        if (validZoneVisualPrefab == null || spawnedRooms.Count == 0) return;

        // A set, so a free cell next to several room cells gets one marker.
        HashSet<Vector2Int> validPositions = new HashSet<Vector2Int>();
        
        // Ищем все соседние ячейки-кандидаты
        foreach (RoomBase room in spawnedRooms)
        {
            Vector2Int origin = room.GridOrigin;
            for (int x = 0; x < room.WidthInCells; x++)
            {
                for (int y = 0; y < room.HeightInCells; y++)
                {
                    Vector2Int currentCell = new Vector2Int(origin.x + x, origin.y + y);
                    
                    Vector2Int[] neighbors = new Vector2Int[]
                    {
                        new Vector2Int(currentCell.x + 1, currentCell.y),
                        new Vector2Int(currentCell.x - 1, currentCell.y),
                        new Vector2Int(currentCell.x, currentCell.y + 1),
                        new Vector2Int(currentCell.x, currentCell.y - 1)
                    };

                    foreach (Vector2Int neighbor in neighbors)
                    {
                        // Если клетки нет в базе И она находится в пределах видимости камеры
                        if (!occupiedCells.Contains(neighbor) && 
                            neighbor.x >= minGridX && neighbor.x < maxGridX && 
                            neighbor.y >= minGridY && neighbor.y < maxGridY)
                        {
                            // Markers mark single free cells next to rooms; a larger room may
                            // still fail CanPlaceBuilding there.
                            Vector3 worldPos = GridToWorld(neighbor);

                            // ПРИМЕНЯЕМ ФИЛЬТР ПО ЗОНЕ (Поверхность / Подземелье)
                            if (allowedZone == PlacementZone.OnlySurface && worldPos.y < surfaceBoundaryY) continue;
                            if (allowedZone == PlacementZone.OnlyUnderground && worldPos.y >= surfaceBoundaryY) continue;

                            validPositions.Add(neighbor);
                        }
                    }
                }
            }
        }

        // Спауним голографические маркеры
        foreach (Vector2Int pos in validPositions)
        {
            Vector3 worldPos = GridToWorld(pos);
            // Смещаем к центру ячейки сетки
            worldPos += new Vector3(cellSize / 2f, cellSize / 2f, 0.05f); 
            
            GameObject marker = Instantiate(validZoneVisualPrefab, worldPos, Quaternion.identity, transform);
            activeZoneVisuals.Add(marker);
        }
    }
    /// <summary>
    /// Совместимость для вызова без параметров
    /// </summary>
    public void ShowValidBuildZones()
    {
        ShowValidBuildZones(PlacementZone.Any);
    }

    /**
     * Очистка подсвеченных зон застройки
     */
    public void ClearValidBuildZones()
    {
        foreach (GameObject marker in activeZoneVisuals)
        {
            if (marker != null)
            {
                Destroy(marker);
            }
        }
        activeZoneVisuals.Clear();
    }

    /**
     * Обновление позиций существующих маркеров на основе текущей конфигурации комнат
     */
    private void UpdateValidBuildZonesUI()
    {
        // Просто пересоздаем маркеры по текущей конфигурации
        ShowValidBuildZones();
    }

    public void DemolishRoom(RoomBase room)
    {
        if (room == null)
        {
            return;
        }

        // ЗАЩИТА: ЦЕНТРАЛЬНЫЙ ХАБ НЕ СНОСИМ НИКОГДА!
        if (room.IsHubRoom)
        {
            return;
        }

        // Demolition needs a registered hub to receive the occupants; without one nothing is
        // removed or refunded.
        RoomBase hubRoom = spawnedRooms.Find(r => r.IsHubRoom);
        if (hubRoom == null)
        {
            return;
        }

        // 1. ЭВАКУАЦИЯ ЖИТЕЛЕЙ И КОНТЕЙНЕРОВ В ХАБ
        room.EvacuateAllPioneersTo(hubRoom);

        // 2. ВОЗВРАТ ПОЛНОЙ СТОИМОСТИ ПО УДАЛЕНИЮ В БАНК
        MainBaseInventory bank = MainBaseInventory.Instance;
        if (bank != null)
        {
            // The full construction cost is refunded; entries with no resource are skipped.
            foreach (var costEntry in room.ConstructionCost)
            {
                if (costEntry.Resource != null)
                {
                    bank.AddResource(costEntry.Resource.Type, costEntry.Amount);
                }
            }
        }

        // 3. ОСВОБОЖДАЕМ КЛЕТКИ В ОБЩЕЙ СЕТКЕ
        Vector2Int origin = room.GridOrigin;
        for (int x = 0; x < room.WidthInCells; x++)
        {
            for (int y = 0; y < room.HeightInCells; y++)
            {
                Vector2Int cell = new Vector2Int(origin.x + x, origin.y + y);
                if (occupiedCells.Contains(cell))
                {
                    // Freed cells become buildable again and can make rooms that touched only this
                    // one count as adjacent.
                    occupiedCells.Remove(cell);
                }
            }
        }

        // 4. УДАЛЯЕМ КОМНАТУ ИЗ СПИСКА ЗАРЕГИСТРИРОВАННЫХ
        if (spawnedRooms.Contains(room))
        {
            spawnedRooms.Remove(room);
        }

        // 5. СКРЫВАЕМ ТУЛТИП
        if (TooltipUI.Instance != null)
        {
            TooltipUI.Instance.Hide();
        }

        // 6. УНИЧТОЖАЕМ ОБЪЕКТ КОМНАТЫ НА СЦЕНЕ
        Object.Destroy(room.gameObject);

        // 7. ОБНОВЛЯЕМ ВИЗУАЛИЗАЦИЮ ЗОН ЗАСТРОЙКИ (обновляем маркеры, чтобы отобразить новую зону)
        if (ShopWindowUI.Instance != null && ShopWindowUI.Instance.gameObject.activeSelf)
        {
            ShowValidBuildZones();
        }
    }

    /// <summary>
    /// Only registered rooms are affected; the hub is included if it was registered.
    /// </summary>
    public void ToggleAllDemolishButtons(bool visible)
    {
        foreach (var room in spawnedRooms)
        {
            if (room != null)
            {
                room.SetDemolishButtonActive(visible);
            }
        }
    }
}
