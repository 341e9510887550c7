/*
 * Moves one squad across the map over time and shows its name, arrival timer and carried
 * resources. SendToLocation locks its pioneers, fixes the trip length from base duration and squad
 * speed, and spawns a route line. Update then advances elapsed time every frame. While the map is
 * open, it also moves the squad along a straight lerp and scrolls the line. On arrival, the squad
 * either unloads and frees its pioneers at the main base, or registers at the location and starts
 * exploring. Inventory change events rebuild the resource icons.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SquadInventory))]
public class ExpeditionSquad : MonoBehaviour
{
    public string squadName;

    [Header("Squad Composition")]
    public List<PioneerBase> pioneersInSquad = new List<PioneerBase>();

    public float travelSpeed = 50f; // Пикселей/единиц в секунду

    [Header("UI Path Line Prefab System")]
    [SerializeField] private GameObject uiLinePrefab; // Префаб с RectTransform и Image

    [SerializeField] private float scrollSpeed = 2f;
    [SerializeField] private float lineHeight = 8f;
    [Header("Texture Tiling")]
    [SerializeField] private float textureTilingX = 1f;
    [SerializeField] private float textureTilingY = 1f;

    [Header("Squad Follow HUD")]
    [SerializeField] private GameObject hudContainerObject;
    [SerializeField] private TextMeshProUGUI arrivalTimerText;
    [SerializeField] private TextMeshProUGUI squadNameText;

    [SerializeField] private GameObject rewardPrefab;
    [SerializeField] private Transform inventoryContainer;
    [SerializeField] private ResourceDatabase resourceDatabase;
    /// <summary>
    /// Every inventory change destroys these and spawns them again.
    /// </summary>
    private List<GameObject> spawnedInventoryElements = new List<GameObject>();

    public SquadState CurrentState { get; private set; }
    public SquadInventory Inventory { get; private set; }
    public ExpeditionLocation CurrentLocation { get; private set; }
    public ExpeditionLocation TargetLocation { get; private set; }
    public ExpeditionLocation DepartureLocation { get; private set; }
    public Room_IntelligenceHeadquarters HomeHeadquarters { get; private set; }

    private RectTransform activeLineRect;
    private Material uiLineMaterial;
    /// <summary>
    /// Keeps decreasing so the pattern scrolls, and carries over from one route line to the next.
    /// </summary>
    private float textureOffset = 0f;

    /// <summary>
    /// Trip length in seconds, fixed at departure; both timers are zeroed on arrival.
    /// </summary>
    private float totalTravelTime;
    private float elapsedTravelTime;

    private void Awake()
    {
        Inventory = GetComponent<SquadInventory>();
    }

    /// <summary>
    /// Awake has already filled Inventory when OnEnable runs, and OnDisable removes the same
    /// handler.
    /// </summary>
    private void OnEnable()
    {
        if (Inventory != null)
        {
            Inventory.OnResourceChanged += HandleResourceChanged;
        }
    }

    private void OnDisable()
    {
        if (Inventory != null)
        {
            Inventory.OnResourceChanged -= HandleResourceChanged;
        }
    }

    private void Start()
    {
        UpdateInventoryHUD();
        UpdateHUDVisibility();
        UpdateSquadNameText();

        // Idle and exploring squads show an empty timer.
        if (CurrentState == SquadState.IdleAtBase || CurrentState == SquadState.Exploring)
        {
            ResetTimerText();
        }
    }

    private void HandleResourceChanged(ResourceType type, int amount)
    {
        UpdateInventoryHUD();
    }

    public void LinkToHeadquarters(Room_IntelligenceHeadquarters hq)
    {
        this.HomeHeadquarters = hq;
    }

    /// <summary>
    /// Copies the HQ list's current entries, so later changes there only apply after another call.
    /// </summary>
    public void UpdateCompositionFromHQ(List<PioneerBase> hqPioneers)
    {
        pioneersInSquad.Clear();
        pioneersInSquad.AddRange(hqPioneers);
    }

    private void UpdateSquadNameText()
    {
        if (squadNameText != null) squadNameText.text = squadName;
    }

    /// <summary>
    /// Each scout adds 2 and each other pioneer adds 1, and null entries are skipped. Example: two
    /// regular pioneers and a scout give 4, so a 30 s route takes 7.5 s.
    /// </summary>
    public float CalculateSquadSpeedMultiplier()
    {
        // Если отряд пустой или пионеры не определены, возвращаем стандартную скорость (x1)
        if (pioneersInSquad == null || pioneersInSquad.Count == 0) return 1.0f;

        float totalSpeedModifiers = 0f;

        foreach (var pioneer in pioneersInSquad)
        {
            if (pioneer == null) continue;

            // Проверяем роли пионера
            if (pioneer.Roles != null && pioneer.Roles.Contains(PioneerRole.Scout))
            {
                totalSpeedModifiers += 2.0f; // Разведчик двигает отряд в два раза быстрее
            }
            else
            {
                totalSpeedModifiers += 1.0f; // Обычный пионер не меняет стандартную скорость (идет на x1)
            }
        }

        // A list holding only nulls sums to 0, so it falls back to 1 and callers never divide by
        // zero.
        if (totalSpeedModifiers <= 0f) return 1.0f;

        // Итоговая скорость группы — сумма вкладов всех пионеров.
        return totalSpeedModifiers;
    }

    public void SendToLocation(ExpeditionLocation target)
    {
        // Without a linked headquarters nothing happens, and no pioneers are locked.
        if (target == null || HomeHeadquarters == null) return;

        // Блокируем занятых пионеров в родительском HQ
        foreach (var pioneer in pioneersInSquad)
        {
            HomeHeadquarters.LockPioneer(pioneer);
        }

        // A squad that has not yet arrived anywhere starts its line and lerp at the main base.
        DepartureLocation = (CurrentLocation != null) ? CurrentLocation : ExpeditionManager.Instance.mainBaseLocation;
        TargetLocation = target;
        // The location being left no longer holds this squad.
        if (CurrentLocation != null) CurrentLocation.OnSquadArrived(null);
        CurrentLocation = null;
        // Update treats Returning and Traveling the same; only arrival tells them apart.
        CurrentState = TargetLocation.IsMainBase ? SquadState.Returning : SquadState.Traveling;

        // Going home reuses the base duration of the location being left, so for the same squad
        // the way back takes as long as the way out.
        float origTime = TargetLocation.IsMainBase ? DepartureLocation.data.baseTravelDuration : TargetLocation.data.baseTravelDuration;
        float multiplier = CalculateSquadSpeedMultiplier();

        // The multiplier is fixed here, so pioneers changed mid-route do not alter this trip.
        totalTravelTime = origTime / multiplier;
        elapsedTravelTime = 0f;

        SpawnRouteLine();
        UpdateSquadNameText();
        UpdateHUDVisibility();
    }

    /// <summary>
    /// Clearing the inventory raises its change events before the object is destroyed.
    /// </summary>
    public void DestroySquadInternals()
    {
        DestroyActiveLine();
        Inventory.Clear();
        Destroy(gameObject);
    }

    private void SpawnRouteLine()
    {
        DestroyActiveLine();
        if (uiLinePrefab == null) return;

        GameObject lineObj = Instantiate(uiLinePrefab, transform.parent);
        // UI draws siblings in order, so being first puts the line behind the squad and the
        // location markers under the same parent.
        lineObj.transform.SetAsFirstSibling();

        if (lineObj.TryGetComponent(out activeLineRect))
        {
            if (lineObj.TryGetComponent(out Image lineImg))
            {
                // Each line gets its own material so its texture offset scrolls on its own;
                // DestroyActiveLine destroys it.
                uiLineMaterial = new Material(Shader.Find("UI/Default"));
                uiLineMaterial.mainTexture = lineImg.sprite != null ? lineImg.sprite.texture : null;
                lineImg.material = uiLineMaterial;
            }

            // Starts shown or hidden to match the map; Update toggles it after that.
            activeLineRect.gameObject.SetActive(ExpeditionMapUI.Instance.IsMapOpen);
        }
    }

    private void Update()
    {
        if (CurrentState == SquadState.Traveling || CurrentState == SquadState.Returning)
        {
            // Time runs whether the map is open or not, so travel continues with the map closed.
            elapsedTravelTime += Time.deltaTime;
            UpdateTimerText();
        }

        // Any state other than moving removes a leftover line.
        if (CurrentState != SquadState.Traveling && CurrentState != SquadState.Returning)
        {
            DestroyActiveLine();
            return;
        }

        if (TargetLocation == null || DepartureLocation == null) return;

        if (ExpeditionMapUI.Instance.IsMapOpen)
        {
            if (activeLineRect != null && !activeLineRect.gameObject.activeSelf)
                activeLineRect.gameObject.SetActive(true);

            SynchronizeVisualPosition();
            DrawAndAnimateUILine();
        }
        else
        {
            if (activeLineRect != null && activeLineRect.gameObject.activeSelf)
                activeLineRect.gameObject.SetActive(false);
        }

        // Example: with totalTravelTime 10, arrival happens on the first frame where elapsed time
        // reaches 10.
        if (elapsedTravelTime >= totalTravelTime)
        {
            ArriveAtTarget();
        }
    }

    private void UpdateTimerText()
    {
        if (arrivalTimerText == null) return;
        // Clamped so the last frame shows 0.0 rather than a negative value.
        float timeRemainingInSeconds = Mathf.Max(0f, totalTravelTime - elapsedTravelTime);

        // Расчет в игровых днях
        float daysRemaining = timeRemainingInSeconds / DayManager.DayDuration;
        arrivalTimerText.text = $"{daysRemaining:F1} дн.";
    }

    private void ResetTimerText()
    {
        if (arrivalTimerText != null) arrivalTimerText.text = "";
    }

    private void UpdateInventoryHUD()
    {
        foreach (var element in spawnedInventoryElements)
        {
            if (element != null) Destroy(element);
        }
        spawnedInventoryElements.Clear();

        if (rewardPrefab == null || inventoryContainer == null || Inventory == null)
            return;

        // Only positive amounts get an icon.
        foreach (var kvp in Inventory.GetAllResources())
        {
            if (kvp.Value > 0)
            {
                GameObject newElement = Instantiate(rewardPrefab, inventoryContainer);
                spawnedInventoryElements.Add(newElement);

                if (newElement.TryGetComponent<ShopCostElementUI>(out ShopCostElementUI uiElement))
                {
                    // Динамически подтягиваем ассет иконки из глобальной базы данных ресурсов
                    ResourceData dynamicAsset = (resourceDatabase != null) ? resourceDatabase.GetAsset(kvp.Key) : null;
                    uiElement.Setup(dynamicAsset, kvp.Value);
                }
            }
        }
    }
    private void UpdateHUDVisibility()
    {
        // Once a HUD container is assigned, it is always shown, in every state.
        if (hudContainerObject == null) return;

        // Код показа HUD всегда безопасен и выполняется;
        // блокировка клика месторасположения реализована в ExpeditionLocation.OnLocationPressed
        if (arrivalTimerText != null) arrivalTimerText.gameObject.SetActive(true);
        if (squadNameText != null) squadNameText.gameObject.SetActive(true);
        hudContainerObject.SetActive(true);
    }
    public void SynchronizeVisualPosition()
    {
        if (DepartureLocation == null || TargetLocation == null || totalTravelTime <= 0f) return;

        // Example: 5 s elapsed of 10 puts the squad halfway between the two points.
        float time = Mathf.Clamp01(elapsedTravelTime / totalTravelTime);

        Vector2 p1 = DepartureLocation.GetComponent<RectTransform>().anchoredPosition;
        Vector2 p2 = TargetLocation.GetComponent<RectTransform>().anchoredPosition;

        Vector2 currentPos = Vector2.Lerp(p1, p2, time);
        GetComponent<RectTransform>().anchoredPosition = currentPos;
    }

    /// <summary>
    /// The line runs from the squad's current position to the target, so it shortens as the squad
    /// advances.
    /// </summary>
    private void DrawAndAnimateUILine()
    {
        if (activeLineRect == null || TargetLocation == null || uiLineMaterial == null) return;

        RectTransform squadRT = GetComponent<RectTransform>();
        RectTransform destRT = TargetLocation.GetComponent<RectTransform>();

        Vector2 p1 = squadRT.anchoredPosition;
        Vector2 p2 = destRT.anchoredPosition;

        Vector2 diff = p2 - p1;
        float rawDistance = diff.magnitude;

        // Under 1 unit the line is hidden rather than drawn at near-zero length.
        if (rawDistance < 1f)
        {
            activeLineRect.gameObject.SetActive(false);
            return;
        }

        activeLineRect.anchoredPosition = p1;
        // A left-middle pivot makes the width extend from the squad toward the target and rotate
        // around the squad.
        activeLineRect.pivot = new Vector2(0f, 0.5f);
        activeLineRect.sizeDelta = new Vector2(rawDistance, lineHeight);

        // Example: a difference of (0, 100) gives 90 degrees, pointing straight up.
        float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        activeLineRect.localRotation = Quaternion.Euler(0, 0, angle);

        // Скроллинг текстуры с постоянной скоростью
        textureOffset -= scrollSpeed * Time.deltaTime;

        Image lineImg = activeLineRect.GetComponent<Image>();
        float texWidth = lineImg.sprite != null ? lineImg.sprite.texture.width : 0f;

        // tilingX зависит от размера: чем длиннее отрезок, тем чаще повторяются узоры
        float tilingX = (texWidth > 0f) ? (rawDistance / texWidth) : 1f;
        tilingX *= textureTilingX;

        // _MainTex_ST stores scale in x and y and offset in z and w; only the x offset scrolls.
        uiLineMaterial.SetVector("_MainTex_ST", new Vector4(tilingX, textureTilingY, textureOffset, 0f));
    }

    private void DestroyActiveLine()
    {
        if (activeLineRect != null)
        {
            Destroy(activeLineRect.gameObject);
            activeLineRect = null;
        }
        // The runtime material belongs to no GameObject, so it is destroyed separately.
        if (uiLineMaterial != null) Destroy(uiLineMaterial);
        uiLineMaterial = null;
    }

    private void ArriveAtTarget()
    {
        // Kept because TargetLocation is cleared below.
        ExpeditionLocation destinationActual = TargetLocation;

        CurrentLocation = TargetLocation;

        // ЖЕСТКАЯ ПРИВЯЗКА: Отряд перемещается ровно в координаты локации прибытия
        GetComponent<RectTransform>().anchoredPosition = CurrentLocation.GetComponent<RectTransform>().anchoredPosition;

        DestroyActiveLine();
        TargetLocation = null;
        DepartureLocation = null;
        totalTravelTime = 0f;
        elapsedTravelTime = 0f;

        ResetTimerText();

        if (destinationActual.IsMainBase)
        {
            CurrentState = SquadState.IdleAtBase;
            // Unloading raises inventory events, which rebuild the icons.
            Inventory.UnloadAllToBase();

            if (HomeHeadquarters != null)
            {
                foreach (var pioneer in pioneersInSquad)
                {
                    HomeHeadquarters.UnlockPioneer(pioneer);
                }
                HomeHeadquarters.ForceRefreshRoomButtons();
            }

            // Сбрасываем отряд на точке базы перед вызовом NotifySquadArrived
            if (CurrentLocation != null)
            {
                // The base does not keep a returned squad as present.
                CurrentLocation.OnSquadArrived(null);
            }

            // The squad stays linked to its headquarters with its pioneers, so it can be sent again;
            // the headquarters updates its composition as pioneers come and go.
            UpdateInventoryHUD();
            UpdateHUDVisibility();
            ExpeditionManager.Instance.NotifySquadArrived(this);
        }
        else
        {
            CurrentState = SquadState.Exploring;
            // Registering here sets PresentSquad on the location, which starts its pulse.
            CurrentLocation.OnSquadArrived(this);
            UpdateHUDVisibility();

            if (HomeHeadquarters != null)
            {
                HomeHeadquarters.ForceRefreshRoomButtons();
            }

            ExpeditionManager.Instance.NotifySquadArrived(this);
        }
    }
}
