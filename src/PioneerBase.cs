/*
 * Handles mouse dragging of a 2D character that has a ragdoll. Each frame, Update polls the mouse
 * and raycasts at the cursor. A press on this object's hierarchy starts a drag: the ragdoll bones
 * become dynamic triggers, the root collider is switched off, and a TargetJoint2D pulls the
 * grabbed bone toward the cursor while the root body follows the torso. On release, gravity and
 * colliders come back, the bones snap to the poses stored in Awake, and the character is either
 * handed to the room under the cursor or sent back to its previous room. It is destroyed if it had
 * no previous room. A separate hover check shows or hides a shared tooltip built from the name,
 * the current room and the roles.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using TMPro;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Базовый скрипт для всех Пионеров с ПОЛНЫМ рэгдоллом.
/// Поддерживает инициализацию рэгдолла, возврат на место и драг через любой кусок тела.
/// </summary>
[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(Rigidbody2D))]
public abstract class PioneerBase : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Общие данные и Роли")]
    [SerializeField] private string displayName = "Pioneer_Name";
    /// <summary>
    /// Read by BuildTooltipText; a null or empty list produces the single no-qualification line.
    /// </summary>
    [HideInInspector] public List<PioneerRole> Roles = new List<PioneerRole>();
    
    public string DisplayName 
    { 
        get => displayName; 
        // Each assignment also rewrites the label, so the label never lags behind the stored name.
        set 
        {
            displayName = value;
            UpdateNameObjectUI();
        }
    }
    
    public bool IsDragging => isDragging;
    public RoomBase CurrentRoom => currentRoom;
    public PioneerProceduralAnimator Anim => anim;
    
    [Header("Визуал Имени над головой")]
    [SerializeField] private TMP_Text nameTextMesh;

    [Header("Настройки Рэгдолла")]
    public Rigidbody2D torsoRigidbody; // Физический торс, за которым следует Root во время драга
    [SerializeField] private Transform ragdollContainer; // Пустышка, внутри которой висят кости (рэгдолл)
    
    /// <summary>
    /// Multiplied by the grabbed body's mass to get the joint's maxForce, so a bone of mass 2 gets
    /// 3000.
    /// </summary>
    [SerializeField] private float dragForceMultiplier = 1500f;
    /// <summary>
    /// Spring frequency of the drag joint; the damping ratio is always set to 1 alongside it.
    /// </summary>
    [SerializeField] private float dragFrequency = 6f;

    [Header("Слои для Физики (Настройка Важна!)")]
    [SerializeField] private LayerMask rootLayer;
    [SerializeField] private LayerMask ragdollLayer;

    // --- Приватные переменные рэгдолла ---
    private List<Rigidbody2D> ragdollRbs = new List<Rigidbody2D>();
    private List<Collider2D> ragdollColliders = new List<Collider2D>();
    
    // --- Исходные позы костей рэгдолла ---
    private struct BoneTransform
    {
        public Transform transform;
        public Vector3 localPosition;
        public Quaternion localRotation;
    }
    /// <summary>
    /// Filled once in Awake with local poses; ResetBonesToInitialPositions writes them back after
    /// every drop.
    /// </summary>
    private List<BoneTransform> initialBoneTransforms = new List<BoneTransform>();

    // --- Переменные перетаскивания (Drag & Drop) ---
    protected bool isDragging = false;
    private Camera mainCamera;
    private Vector3 startPosition;
    private RoomBase currentRoom;
    private RoomBase previousRoom;

    protected Rigidbody2D rb;
    protected Collider2D mainCollider;
    private float originalGravityScale;
    private TargetJoint2D dragJoint;

    // --- Тултипы и оверлей экспедиции ---
    private bool isMouseOverAnyPart = false;
    /// <summary>
    /// Static, so it is shared by every instance: it holds the frame of the latest pickup so that a
    /// single click grabs at most one pioneer.
    /// </summary>
    private static int pickUpFrame = -1;
    /// <summary>
    /// Set only by the shop path, so that on the first drag frame the root jumps onto the torso
    /// instead of being moved there by MovePosition.
    /// </summary>
    private bool skipRootSyncThisFrame = false;
    private MonoBehaviour worldMapScript;
    private PioneerProceduralAnimator anim;

    protected virtual void Awake()
    {
        // Cached once and used for every screen-to-world conversion, so it must exist when Awake
        // runs.
        mainCamera = Camera.main;
        rb = GetComponent<Rigidbody2D>();
        mainCollider = GetComponent<Collider2D>();
        anim = GetComponent<PioneerProceduralAnimator>();
        // Saved because a drag sets gravity to 0; EndDragPioneer restores this value.
        originalGravityScale = rb.gravityScale;

        InitRagdollComponents();
        UpdateNameObjectUI();
    }

    protected virtual void Update()
    {
        HandleMouseDragInput();
        HandleMouseOverCheck();
        
        // Drag start switches physics to Script mode when time is paused, so it is stepped here
        // with unscaled time to keep the joint following the cursor.
        if (Time.timeScale == 0f && isDragging)
            UnityEngine.Physics2D.Simulate(Time.unscaledDeltaTime);
    }

    /// <summary>
    /// Собирает все нужные данные рэгдолла из ragdollContainer при запуске.
    /// </summary>
    private void InitRagdollComponents()
    {
        // Without a container, the bone lists stay empty and the ragdoll toggles only affect the
        // torso reset.
        if (ragdollContainer == null) return;

        // Обходим все суставы и сохраняем их физику
        ragdollRbs.AddRange(ragdollContainer.GetComponentsInChildren<Rigidbody2D>(true));
        // Passing true includes inactive children, so disabled bones are also toggled and reset.
        ragdollColliders.AddRange(ragdollContainer.GetComponentsInChildren<Collider2D>(true));

        // Сохраняем исходные позиции только костей рэгдолла (исключая сам контейнер)
        Transform[] allBones = ragdollContainer.GetComponentsInChildren<Transform>(true);
        foreach (Transform bone in allBones)
        {
            // The container itself is skipped so that resetting poses never moves the whole
            // ragdoll.
            if (bone == ragdollContainer) continue;
            initialBoneTransforms.Add(new BoneTransform
            {
                transform = bone,
                localPosition = bone.localPosition,
                localRotation = bone.localRotation
            });
        }

        // Переводим кости в кинематический режим до начала драга
        SetRagdollPhysicalState(false);
    }

    private void HandleMouseDragInput()
    {
        // Without a mouse device, drag input is ignored entirely.
        if (Mouse.current == null) return;

        // 1. Начало перетаскивания
        if (Mouse.current.leftButton.wasPressedThisFrame)
        {
            Vector3 mouseWorldPos = mainCamera.ScreenToWorldPoint(Mouse.current.position.ReadValue());
            mouseWorldPos.z = 0f;
            
            // A zero-direction raycast returns every collider that contains the point, across all
            // objects.
            RaycastHit2D[] hits = UnityEngine.Physics2D.RaycastAll(mouseWorldPos, Vector2.zero);

            RaycastHit2D bestHit = default;
            bool foundRagdoll = false;
            bool foundRoot = false;

            foreach (var h in hits)
            {
                // Only colliders whose hierarchy root is this object count, so this works only
                // while the pioneer sits at the top of the scene hierarchy.
                if (h.transform.root == transform)
                {
                    // Turns the layer index into a mask bit; layer 8, for example, gives 256,
                    // which is then ANDed with each mask.
                    int layerBit = 1 << h.collider.gameObject.layer;
                    
                    // В первую очередь ищем физические кости
                    if ((layerBit & ragdollLayer) != 0)
                    {
                        bestHit = h;
                        foundRagdoll = true;
                        // A ragdoll hit ends the search at once; a root hit is only remembered, so
                        // a later ragdoll hit still replaces it.
                        break;
                    }
                    
                    // Если костей нет, запоминаем корень
                    if ((layerBit & rootLayer) != 0)
                    {
                        bestHit = h;
                        foundRoot = true;
                    }
                }
            }

            // Where pioneers overlap, one press picks up only the first of them.
            if ((foundRagdoll || foundRoot) && pickUpFrame != Time.frameCount)
            {
                // Claims this frame, so any other pioneer under the same click sees the frame
                // already taken and does not start a drag.
                pickUpFrame = Time.frameCount;
                StartDragPioneer(bestHit);
            }
        }

        // 2. Процесс перетаскивания
        if (isDragging)
        {
            Vector3 mouseWorldPos = mainCamera.ScreenToWorldPoint(Mouse.current.position.ReadValue());
            mouseWorldPos.z = 0f;

            if (dragJoint != null)
            {
                // Moving the joint's target is what pulls the grabbed bone; the rest of the
                // ragdoll follows through its own joints.
                dragJoint.target = mouseWorldPos;
            }

            // Синхронизируем логическую позицию (Root) с торсом рэгдолла
            // Сразу после захвата из магазина позицию ставим мгновенно
            if (torsoRigidbody != null)
            {
                if (skipRootSyncThisFrame)
                {
                    skipRootSyncThisFrame = false;
                    rb.position = torsoRigidbody.position; // Мгновенно
                }
                else
                {
                    // MovePosition lets the root reach the torso on the next physics step instead
                    // of teleporting, which keeps the rigidbody interpolation intact.
                    rb.MovePosition(torsoRigidbody.position);
                }
            }

            // 3. Конец перетаскивания
            if (Mouse.current.leftButton.wasReleasedThisFrame)
            {
                EndDragPioneer();
            }
        }
    }

    private void HandleMouseOverCheck()
    {
        // Hover state is frozen during a drag, and is skipped when there is no tooltip to show.
        if (isDragging || Mouse.current == null || TooltipUI.Instance == null)
            return;

        Vector3 mouseWorldPos = mainCamera.ScreenToWorldPoint(Mouse.current.position.ReadValue());
        mouseWorldPos.z = 0f;

        RaycastHit2D[] hits = UnityEngine.Physics2D.RaycastAll(mouseWorldPos, Vector2.zero);
        bool hoveringPioneer = false;

        foreach (var h in hits)
        {
            // The enabled check ignores the root collider, which is switched off while a drag is
            // in progress.
            if (h.transform.root == transform && h.collider.enabled)
            {
                hoveringPioneer = true;
                break;
            }
        }

        // While the expedition map is open, hover state is left untouched, so the tooltip neither
        // opens nor closes.
        if (ExpeditionMapUI.Instance != null && ExpeditionMapUI.Instance.IsMapOpen)
        {
            return;
        }

        if (hoveringPioneer && !isMouseOverAnyPart)
        {
            isMouseOverAnyPart = true;
            TooltipUI.Instance.Show(BuildTooltipText());
        }
        else if (!hoveringPioneer && isMouseOverAnyPart)
        {
            isMouseOverAnyPart = false;
            
            // Any enabled collider under a different root counts here, so the tooltip stays up if
            // the cursor now rests on some other object.
            bool stillOnOtherPioneer = false;
            foreach (var h in hits)
            {
                if (h.transform.root != transform && h.collider.enabled)
                {
                    stillOnOtherPioneer = true;
                    break;
                }
            }
            
            if (!stillOnOtherPioneer)
                TooltipUI.Instance.Hide();
        }
    }

    #region IEventSystemHandlers

    public virtual void OnBeginDrag(PointerEventData eventData) { }
    public virtual void OnDrag(PointerEventData eventData) { }
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        // An EventSystem drag end also finishes the manual drag; the guard keeps EndDragPioneer
        // from running twice.
        if (isDragging) EndDragPioneer();
    }
    public virtual void OnPointerEnter(PointerEventData eventData) { }
    public virtual void OnPointerExit(PointerEventData eventData) { }

    #endregion

    // ========================================================
    // ЛОГИКА DRAG & DROP (Поддержка рэгдолла через указанную кость)
    // ========================================================

    /// <summary>
    /// Вызывается из магазина для спавна юнита и захвата его за конкретный коллайдер.
    /// </summary>
    public void StartDragFromShop(Rigidbody2D specificBone, Vector2 hitPoint)
    {
        isDragging = true;
        skipRootSyncThisFrame = true; // Первый кадр Root ставится на торс мгновенно
        isMouseOverAnyPart = false;
        
        if (TooltipUI.Instance != null) TooltipUI.Instance.Hide();

        // Stored as the return position, although a null previousRoom makes a cancelled shop drag
        // destroy the object instead.
        startPosition = hitPoint;
        previousRoom = null; // Новый наем из магазина: при отмене драга — уничтожать

        // In Script mode, Update steps the physics by hand while time is paused.
        if (Time.timeScale == 0f)
            UnityEngine.Physics2D.simulationMode = SimulationMode2D.Script;

        rb.bodyType = RigidbodyType2D.Dynamic;
        rb.gravityScale = 0;
        rb.linearVelocity = Vector2.zero;
        rb.angularVelocity = 0f;
        // With the root collider off, only the bones receive hits and collisions during the drag.
        mainCollider.enabled = false;

        SetRagdollPhysicalState(true);

        // Цепляем пружину за ту конкретную кость (рэгдолла или торса), на которую кликнули в магазине
        if (specificBone != null)
        {
            dragJoint = specificBone.gameObject.AddComponent<TargetJoint2D>();
            // The anchor is the clicked point in the bone's local space, so the bone is held by
            // that exact spot rather than by its centre.
            dragJoint.anchor = specificBone.transform.InverseTransformPoint(hitPoint);
            dragJoint.maxForce = dragForceMultiplier * specificBone.mass;
            dragJoint.frequency = dragFrequency;
            dragJoint.dampingRatio = 1f;
            dragJoint.target = hitPoint; // И сразу цель ставим прямо на клик
        }

        if (AudioManager.Instance != null) AudioManager.Instance.PlayUI_DragStart();
    }

    /// <summary>
    /// Вызывается из кода при попытке схватить уже существующего юнита.
    /// </summary>
    private void StartDragPioneer(RaycastHit2D hit)
    {
        // The flag is raised before RemovePioneer, so the room can cancel the pickup by ending the
        // drag, which the check below detects.
        isDragging = true;
        skipRootSyncThisFrame = false;
        isMouseOverAnyPart = false;
        
        if (TooltipUI.Instance != null) TooltipUI.Instance.Hide();

        startPosition = transform.position;
        previousRoom = currentRoom;

        if (currentRoom != null)
            currentRoom.RemovePioneer(this);
        // A room that refuses the removal ends the drag and keeps the pioneer seated.
        if (!isDragging) return;

        if (Time.timeScale == 0f)
            UnityEngine.Physics2D.simulationMode = SimulationMode2D.Script;

        rb.bodyType = RigidbodyType2D.Dynamic;
        rb.gravityScale = 0;
        rb.linearVelocity = Vector2.zero;
        rb.angularVelocity = 0f;
        mainCollider.enabled = false;

        SetRagdollPhysicalState(true);

        // Clicks on the root collider, or on a collider with no Rigidbody2D on its own object,
        // fall back to grabbing the torso.
        Rigidbody2D targetRb = hit.collider.GetComponent<Rigidbody2D>();
        if (targetRb == null || hit.collider == mainCollider)
        {
            targetRb = torsoRigidbody; // Фоллбэк для Root-коллайдера
        }
        
        if (targetRb != null)
        {
            dragJoint = targetRb.gameObject.AddComponent<TargetJoint2D>();
            dragJoint.anchor = targetRb.transform.InverseTransformPoint(hit.point);
            dragJoint.maxForce = dragForceMultiplier * targetRb.mass;
            dragJoint.frequency = dragFrequency;
            dragJoint.dampingRatio = 1f;
            dragJoint.target = hit.point;
        }

        if (AudioManager.Instance != null) AudioManager.Instance.PlayUI_DragStart();
    }

    private void EndDragPioneer()
    {
        isDragging = false;
        isMouseOverAnyPart = false;

        // The joint is destroyed before the bones turn kinematic, so no leftover spring acts on
        // them afterwards.
        if (dragJoint != null)
        {
            Destroy(dragJoint);
            dragJoint = null;
        }

        rb.bodyType = RigidbodyType2D.Dynamic;
        rb.gravityScale = originalGravityScale;
        rb.linearVelocity = Vector2.zero;
        rb.angularVelocity = 0f;
        mainCollider.enabled = true;

        SetRagdollPhysicalState(false);

        // Normal fixed-step physics comes back only if a paused drag had switched it to Script.
        if (UnityEngine.Physics2D.simulationMode == SimulationMode2D.Script)
            UnityEngine.Physics2D.simulationMode = SimulationMode2D.FixedUpdate;

        Vector3 mouseWorldPos = mainCamera.ScreenToWorldPoint(Mouse.current.position.ReadValue());
        mouseWorldPos.z = 0f;

        // The drop target is whatever room collider lies under the cursor; the pioneer's own parts
        // are skipped in the loop.
        Collider2D[] cols = UnityEngine.Physics2D.OverlapPointAll(mouseWorldPos);
        RoomBase targetRoom = null;

        foreach (var col in cols)
        {
            if (col.transform.root == transform) continue;
            if (col.TryGetComponent(out RoomBase r))
            {
                targetRoom = r;
                break;
            }
        }

        // When AssignPioneer refuses the pioneer, for example a full room, the drop falls back the
        // same way as a drop outside any room. A shop preview (no previous room) never takes a seat:
        // the shop places the hired pioneer itself.
        if (targetRoom == null || previousRoom == null || !targetRoom.AssignPioneer(this))
        {
            ReturnToPreviousPosition();
        }

        // Pushes the transform writes made above, the teleport and the bone reset, into the
        // physics scene at once, so the next queries see the new positions.
        UnityEngine.Physics2D.SyncTransforms();

        // Played on every release, whether the pioneer was seated, returned or destroyed.
        if (AudioManager.Instance != null) AudioManager.Instance.PlayUI_DropOnRoom();
    }

    // ========================================================
    // СЛУЖЕБНЫЕ МЕТОДЫ
    // ========================================================

    public void UpdateNameObjectUI()
    {
        if (nameTextMesh != null)
        {
            nameTextMesh.text = displayName;
        }
    }

    public void SetCurrentRoom(RoomBase room)
    {
        currentRoom = room;
    }

    public virtual string BuildTooltipText()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine($"{DisplayName}");
        // The size tag stays open, so every later line is also drawn at 80%.
        sb.AppendLine(currentRoom != null ? $"<size=80%>Место: {currentRoom.DisplayName}" : "<size=80%>Место: Безработный");
        
        sb.AppendLine("\nРоли:");
        if (Roles == null || Roles.Count == 0)
        {
            sb.AppendLine("<color=grey>- Нет квалификации");
        }
        else
        {
            foreach (var role in Roles)
            {
                // Roles are listed in their stored order; duplicates are printed once per entry.
                sb.AppendLine($"- {GetRoleLocalizedName(role)}");
            }
        }

        return sb.ToString();
    }

    private string GetRoleLocalizedName(PioneerRole role)
    {
        switch (role)
        {
            case PioneerRole.Scout: return "<color=#FFD700>Разведчик";
            case PioneerRole.Miner: return "<color=#FFD700>Шахтер";
            case PioneerRole.Electrician: return "<color=#FFD700>Электрик";
            case PioneerRole.Agronomist: return "<color=#FFD700>Агроном";
            // Roles without a translation show the raw enum name.
            default: return role.ToString();
        }
    }

    protected void ReturnToPreviousPosition()
    {
        rb.linearVelocity = Vector2.zero;
        rb.angularVelocity = 0f;
        // Assigned directly on the transform; EndDragPioneer then calls SyncTransforms so that
        // physics picks up this move.
        transform.position = startPosition;
        
        ResetBonesToInitialPositions();

        if (previousRoom != null)
        {
            // Re-seats the pioneer in the room it was taken from; its return value is not checked
            // here.
            previousRoom.AssignPioneer(this);
        }
        else
        {
            // With no previous room, as for an unplaced shop hire, the object is removed.
            Destroy(gameObject);
        }
    }

    private void SetRagdollPhysicalState(bool isDynamicPhysics)
    {
        foreach (var r in ragdollRbs)
        {
            // Bones always stay simulated; kinematic mode alone keeps them still between drags.
            r.simulated = true;
            r.bodyType = isDynamicPhysics ? RigidbodyType2D.Dynamic : RigidbodyType2D.Kinematic;
            r.linearVelocity = Vector2.zero;
            r.angularVelocity = 0f;
            
            if (isDynamicPhysics)
                r.WakeUp();
        }

        foreach (var c in ragdollColliders)
        {
            c.enabled = true;
            // Colliders stay enabled in both states and only switch between solid and trigger.
            c.isTrigger = isDynamicPhysics; // Костяшки становятся триггерами при драге (пролезают сквозь стены)
        }

        // Возвращаем кости в их исходные позы при отпускании
        if (!isDynamicPhysics)
        {
            // Poses are reset only when switching back to kinematic, so a drag starts from
            // wherever the bones are.
            ResetBonesToInitialPositions();
        }
    }

    public void ResetBonesToInitialPositions()
    {
        foreach (var bt in initialBoneTransforms)
        {
            // Bones destroyed at runtime are skipped instead of throwing.
            if (bt.transform != null)
            {
                bt.transform.localPosition = bt.localPosition;
                bt.transform.localRotation = bt.localRotation;
            }
        }

        if (torsoRigidbody != null)
        {
            // Runs after the stored poses are applied, so the torso always ends up at its parent's
            // origin with no rotation, whatever its stored pose was.
            torsoRigidbody.transform.localPosition = Vector3.zero;
            torsoRigidbody.transform.localRotation = Quaternion.identity;
            torsoRigidbody.linearVelocity = Vector2.zero;
            torsoRigidbody.angularVelocity = 0f;
        }
    }
}
