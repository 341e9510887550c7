using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;

[RequireComponent(typeof(CanvasGroup))]
public class TooltipUI : MonoBehaviour
{
    [SerializeField] private TMP_Text infoText;                   // Текстовое поле подсказки
    [SerializeField] private Vector2 offset = new Vector2(15f, -15f); // Отступ подсказки от курсора мыши

    private RectTransform rectTransform;
    private Canvas parentCanvas;
    private CanvasGroup canvasGroup;

    // Глобальная статическая ссылка на экземпляр для простого вызова из любых скриптов
    public static TooltipUI Instance { get; private set; }

    /// <summary>
    /// A second copy destroys itself and returns before caching components, so only the first
    /// instance configures the panel.
    /// </summary>
    private void Awake()
    {
        // Внедрение синглтона
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        rectTransform = GetComponent<RectTransform>();
        parentCanvas = GetComponentInParent<Canvas>();
        canvasGroup = GetComponent<CanvasGroup>();

        // Отключаем блокировку кликов — подсказка не должна мешать нажимать кнопки сзади
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
        
        // Изначально прячем панель
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Если подсказка открыта, постоянно следим за курсором
        FollowCursor();
    }

    /// <summary>
    /// Показывает панель с переданным текстом.
    /// </summary>
    public void Show(string text)
    {
        // Activated first so that the text and position are applied to a live object.
        gameObject.SetActive(true);
        if (infoText != null)
        {
            infoText.text = text;
        }
        FollowCursor(); // Выставляем точную координату сразу при открытии
    }

    /// <summary>
    /// Прячет панель.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Синхронизирует локальные координаты Canvas с текущей позицией мыши от Input System.
    /// </summary>
    private void FollowCursor()
    {
        // Returns when no mouse device exists, leaving the last position.
        if (Mouse.current == null) return;

        // Читаем экранную позицию мыши напрямую через Unity Input System
        Vector2 mousePxPos = Mouse.current.position.ReadValue();

        if (parentCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            // In overlay mode world position equals screen pixels, so the offset is in pixels, for
            // example 15 right and 15 down.
            rectTransform.position = mousePxPos + offset;
        }
        else
        {
            // In camera or world modes the screen point is converted into canvas-local space using
            // the canvas camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                parentCanvas.transform as RectTransform, 
                mousePxPos, 
                parentCanvas.worldCamera, 
                out Vector2 localPoint
            );

            rectTransform.localPosition = localPoint + offset;
        }
    }
}
