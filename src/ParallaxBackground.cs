/*
 * Keeps a background sprite trailing the camera at a fraction of its motion and rescales it with
 * the camera's orthographic size. Start caches the camera, the sprite's world height and the
 * starting scale. LateUpdate then runs each frame, after the camera has moved, in this order:
 * scale for zoom, add the parallax shift, optionally stretch or lower the sprite so its bottom
 * reaches the camera's lower bound, then wrap it horizontally by one sprite width.
 */
using UnityEngine;

/// <summary>
/// Система параллакса камеры, анимированных неба и динамических фонов.
/// Размещение на объекте фона (например, Sprite Renderer Quad или Tilemap).
/// </summary>
public class ParallaxBackground : MonoBehaviour
{
    [Header("Коэффициент параллакса (0 = небо, 1 = игровой мир)")]
    [Range(0f, 1f)]
    [SerializeField] private float parallaxEffectX = 0.5f;
    [Range(0f, 1f)]
    [SerializeField] private float parallaxEffectY = 0.3f;
    
    [Header("Зацикливание фонов")]
    [SerializeField] private bool infiniteHorizontal = true;

    [Header("Настройки камеры")]
    [SerializeField] private Camera targetCamera;
    
    [Header("Масштабирование под зум")]
    [SerializeField] private bool scaleWithZoom = true;
    [Tooltip("Базовый зум камеры, при котором текстура имеет оригинальный масштаб (1,1,1)")]
    [SerializeField] private float referenceZoom = 5f;

    [Header("Фиксация по вертикали (для низких фонов)")]
    [Tooltip("Прижать ли нижний край фона к минимальной границе камеры, чтобы снизу не было пустоты")]
    [SerializeField] private bool anchorToBottom = true;
    [Tooltip("Дополнительное смещение вниз (запас под землю)")]
    [SerializeField] private float bottomOffset = -2f;

    private Transform cameraTransform;
    private Vector3 lastCameraPosition;
    // Position from the parallax moves alone; the anchor's shift is applied on top each frame.
    private Vector3 parallaxPosition;
    private SpriteRenderer spriteRenderer;
    private float textureUnitSizeX;
    private Vector3 initialScale;
    private float initialSpriteHeight;

    private void Start()
    {
        if (targetCamera == null)
        {
            targetCamera = Camera.main;
        }

        if (targetCamera == null)
        {
            Debug.LogError("ParallaxBackground: Не найдена камера!");
            enabled = false;
            return;
        }

        cameraTransform = targetCamera.transform;
        lastCameraPosition = cameraTransform.position;
        // Holds the pure parallax position, so the bottom-anchor correction is recomputed each
        // frame instead of piling up.
        parallaxPosition = transform.position;

        spriteRenderer = GetComponent<SpriteRenderer>();
        initialScale = transform.localScale;
        
        if (spriteRenderer != null && spriteRenderer.sprite != null)
        {
            // World height at the starting scale; it stays 0 when there is no sprite, and the
            // anchor block checks for a sprite first.
            initialSpriteHeight = spriteRenderer.sprite.rect.height / spriteRenderer.sprite.pixelsPerUnit;
        }
        
        UpdateTextureSize();
    }

    private void LateUpdate()
    {
        if (cameraTransform == null || targetCamera == null) return;
        
        // --- 1. Масштабирование под зум ---
        float newScaleX = initialScale.x;
        float newScaleY = initialScale.y;

        if (scaleWithZoom)
        {
            // Example: size 10, reference 5, effect 0.5 gives zoomFactor 2 and Lerp(2, 1, 0.5) =
            // 1.5. An effect of 1 keeps scale 1; an effect of 0 scales fully with zoom.
            float zoomFactor = targetCamera.orthographicSize / referenceZoom;
            float factorX = Mathf.Lerp(zoomFactor, 1f, parallaxEffectX);
            float factorY = Mathf.Lerp(zoomFactor, 1f, parallaxEffectY);

            newScaleX *= factorX;
            newScaleY *= factorY;
        }

        // --- 2. Параллакс-смещение ---
        Vector3 deltaMovement = cameraTransform.position - lastCameraPosition;
        // The layer follows the camera by (1 - effect). A 4-unit camera move with effect 0.5
        // shifts it 2 units, so an effect of 0 moves with the camera like sky.
        parallaxPosition += new Vector3(
            deltaMovement.x * (1f - parallaxEffectX),
            deltaMovement.y * (1f - parallaxEffectY),
            0
        );
        Vector3 newPosition = parallaxPosition;

        // --- 3. Вертикальный Якорь (Anchor to Camera Bottom) ---
        if (anchorToBottom && spriteRenderer != null && spriteRenderer.sprite != null)
        {
            // Used when the camera has no CameraController; it matches that controller's default
            // minBounds.y.
            float camMinY = -30f; // Значение по умолчанию
            CameraController cam = targetCamera.GetComponent<CameraController>();
            if (cam != null) camMinY = cam.MinBounds.y;
            
            float targetBottomY = camMinY + bottomOffset;
            
            float pivotY = spriteRenderer.sprite.pivot.y / spriteRenderer.sprite.rect.height; // 0.0 (низ) до 1.0 (верх)
            float currentSpriteHeightWorld = initialSpriteHeight * newScaleY;
            float currentBottomY = newPosition.y - (currentSpriteHeightWorld * pivotY);

            if (currentBottomY > targetBottomY)
            {
                float overflow = currentBottomY - targetBottomY;
                // Growing the height by the overflow drops the bottom by overflow*pivotY, and the
                // shift below drops it by the rest. Example: pivot 0.5, overflow 2 gives 1 + 1, so
                // the bottom lands on target and the top stays put.
                if (scaleWithZoom)
                {
                    // Если разрешено масштабировать при отдалении - увеличиваем высоту, уходя в пол
                    newScaleY += overflow / initialSpriteHeight;
                    newPosition.y -= overflow * (1f - pivotY);
                }
                else
                {
                    // Иначе просто сдвигаем центр вниз, чтобы край коснулся минимальной границы
                    newPosition.y -= overflow;
                }
            }
        }

        // Применяем итоговые трансформации
        transform.localScale = new Vector3(newScaleX, newScaleY, initialScale.z);
        transform.position = newPosition;

        // Updated only after this frame's delta is used, so the next frame sees just the new
        // movement.
        lastCameraPosition = cameraTransform.position;

        // Runs after the new localScale is set so the wrap width matches this frame's scale.
        UpdateTextureSize();

        // --- 4. Горизонтальное зацикливание ---
        if (infiniteHorizontal && textureUnitSizeX > 0)
        {
            float distanceFromCameraX = cameraTransform.position.x - transform.position.x;
            if (Mathf.Abs(distanceFromCameraX) >= textureUnitSizeX)
            {
                // C# % keeps the sign. Example: width 20 and distance 45 give 5, so x = camera -
                // 5; distance -45 gives -5, so x = camera + 5.
                float offsetPositionX = (distanceFromCameraX % textureUnitSizeX);
                transform.position = new Vector3(
                    cameraTransform.position.x - offsetPositionX,
                    transform.position.y,
                    transform.position.z
                );
                // Syncs the parallax position so later frames continue from the wrapped spot.
                parallaxPosition.x = transform.position.x;
            }
        }
    }

    private void UpdateTextureSize()
    {
        if (spriteRenderer != null && spriteRenderer.sprite != null)
        {
            float textureUnitSize = spriteRenderer.sprite.rect.width / spriteRenderer.sprite.pixelsPerUnit;
            textureUnitSizeX = textureUnitSize * transform.localScale.x;
        }
    }
}
