using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Контроллер управления игровой камерой с поддержкой:
/// 1. Панорамирования игровой карты (Перетаскивание мышью за курсор с эффектом Drag-to-Pan)
/// 2. Плавного масштабирования колесиком мыши (Zooming)
/// 3. Уникального стилизованного курсора ладошки на удержании ПКМ
/// 4. Четких ограничений выхода за пределы границ загружаемого чанка карты
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
    [Header("Кастомные Курсоры (ПКМ)")]
    [SerializeField] private Texture2D openHandCursor;
    [SerializeField] private Texture2D closedHandCursor;

    [Header("Панорамирование (ПКМ)")]
    [SerializeField] private float dragSensitivity = 1.0f;
    [SerializeField] private bool lerpPosition = true; // Включить плавное движение камеры
    [SerializeField] private float positionSmoothTime = 8f; // Скорость сглаживания (чем выше, тем быстрее)
    [SerializeField] private Vector2 cursorHotspot = new Vector2(16f, 16f);

    [Header("Ограничения перемещения центра")]
    [SerializeField] private Vector2 minBounds = new Vector2(-50f, -30f);
    [SerializeField] private Vector2 maxBounds = new Vector2(50f, 30f);

    [Header("Масштабирование (Зум)")]
    [SerializeField] private float zoomSensitivity = 0.05f;
    [SerializeField] private float minZoom = 3f;   // Максимальное приближение
    [SerializeField] private float maxZoom = 15f;  // Максимальное отдаление
    [SerializeField] private float zoomSmoothTime = 10f; // Скорость сглаживания зума

    private Camera targetCamera;
    
    private Vector3 targetPosition;
    private float targetZoom;

    private bool isDragging;
    private Vector2 lastMousePosition;

    /// <summary>
    /// Публичное свойство для доступа к нижней границе камеры (для совместимости).
    /// </summary>
    public Vector2 MinBounds => minBounds;

    /// <summary>
    /// Публичное свойство для доступа к верхней границе камеры (для совместимости).
    /// </summary>
    public Vector2 MaxBounds => maxBounds;

    /// <summary>
    /// Targets start at the current camera state so the first frame does not jump.
    /// </summary>
    private void Awake()
    {
        targetCamera = GetComponent<Camera>();
        
        targetPosition = transform.position;
        targetZoom = targetCamera.orthographicSize;
    }

    private void Update()
    {
        HandlePan();
        HandleZoom();
        ApplyTransformations();
    }

    private void HandlePan()
    {
        if (Mouse.current == null) return;

        // Старт перетаскивания фона на ПКМ
        if (Mouse.current.rightButton.wasPressedThisFrame)
        {
            isDragging = true;
            lastMousePosition = Mouse.current.position.ReadValue();
            SetCustomCursor(openHandCursor);
        }
        // Конец перетаскивания
        else if (Mouse.current.rightButton.wasReleasedThisFrame)
        {
            isDragging = false;
            SetCustomCursor(null);
        }

        // Процесс мгновенного сдвига pivot'а
        if (isDragging)
        {
            Vector2 currentMouse = Mouse.current.position.ReadValue();
            Vector2 deltaPixels = currentMouse - lastMousePosition;

            // The closed-hand cursor is shown only once the mouse has actually moved.
            if (deltaPixels.sqrMagnitude > 0.01f)
            {
                SetCustomCursor(closedHandCursor);
            }

            // Защита от деления на нулевой размер окна во время сворачивания на Windows
            float viewScale = Screen.height > 0 ? targetCamera.orthographicSize / Screen.height : 0f;

            // Рука-Следопыт: тянем холст вслед за курсором. 
            // Чтобы перемещение опорной точки (targetPosition) не было крохотным 
            // (из-за чего кажется, что камера не смещается за курсором), мы умножаем 
            // дельту на множитель 2.0f, ДОПОЛНИТЕЛЬНО к линейному множителю sensitivity.
            Vector3 worldDelta = new Vector3(deltaPixels.x, deltaPixels.y, 0f) * viewScale * dragSensitivity * 2.0f;
            
            // Subtracted so the map follows the cursor, like dragging paper.
            targetPosition -= worldDelta;

            // Жесткий зажим в заданные границы камеры
            targetPosition.x = Mathf.Clamp(targetPosition.x, minBounds.x, maxBounds.x);
            targetPosition.y = Mathf.Clamp(targetPosition.y, minBounds.y, maxBounds.y);

            lastMousePosition = currentMouse;
        }
    }

    private void HandleZoom()
    {
        if (Mouse.current == null) return;
        
        // БЛОКИРОВКА ЗУМА: Если мышь находится над окном магазина, игнорируем прокрутку колесика!
        if (ShopWindowUI.Instance != null && ShopWindowUI.Instance.IsMouseOverShop)
        {
            return;
        }

        Vector2 scrollDelta = Mouse.current.scroll.ReadValue();
        if (scrollDelta.y != 0f)
        {
            // Scrolling up gives a smaller orthographicSize, meaning closer.
            targetZoom -= scrollDelta.y * zoomSensitivity;
            targetZoom = Mathf.Clamp(targetZoom, minZoom, maxZoom);
        }
    }

    private void ApplyTransformations()
    {
        // 1. Плавное позиционирование камеры (Lerp)
        if (lerpPosition)
        {
            Vector3 currentPos = transform.position;
            // Frame-rate dependent exponential smoothing on unscaled time, so it still runs when
            // timeScale is 0. If dt times smoothTime exceeds 1, Lerp clamps and the camera snaps.
            currentPos.x = Mathf.Lerp(currentPos.x, targetPosition.x, Time.unscaledDeltaTime * positionSmoothTime);
            currentPos.y = Mathf.Lerp(currentPos.y, targetPosition.y, Time.unscaledDeltaTime * positionSmoothTime);
            transform.position = currentPos;
        }
        else
        {
            transform.position = new Vector3(targetPosition.x, targetPosition.y, transform.position.z);
        }

        // 2. Плавный мультипликационный зум камеры
        targetCamera.orthographicSize = Mathf.Lerp(targetCamera.orthographicSize, targetZoom, Time.unscaledDeltaTime * zoomSmoothTime);
    }

    private void SetCustomCursor(Texture2D texture)
    {
        if (texture != null)
        {
            Cursor.SetCursor(texture, cursorHotspot, CursorMode.Auto);
        }
        else
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }

    /// <summary>
    /// Restores the system cursor so a hand cursor does not stay after the camera is disabled
    /// mid-drag.
    /// </summary>
    private void OnDisable()
    {
        SetCustomCursor(null);
    }

    private void OnDrawGizmosSelected()
    {
        // Визуализация зоны разрешенной свободной зоны обзора камеры в редакторе
        Gizmos.color = Color.cyan;
        Vector3 center = new Vector3((minBounds.x + maxBounds.x) / 2f, (minBounds.y + maxBounds.y) / 2f, 0f);
        Vector3 size = new Vector3(maxBounds.x - minBounds.x, maxBounds.y - minBounds.y, 0.1f);
        Gizmos.DrawWireCube(center, size);
        
        // Рисуем полупрозрачное заполнение
        Gizmos.color = new Color(0f, 1f, 1f, 0.05f);
        Gizmos.DrawCube(center, size);
    }
}
