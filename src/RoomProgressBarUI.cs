using UnityEngine;
using UnityEngine.UI;

public class RoomProgressBarUI : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private RoomBase targetRoom;
    [SerializeField] private Slider progressSlider;
    [SerializeField] private GameObject visualContainer; // Обертка индикатора для скрытия/показа целиком

    private void Awake()
    {
        if (targetRoom == null) targetRoom = GetComponentInParent<RoomBase>();
        if (progressSlider == null) progressSlider = GetComponent<Slider>();
    }

    /// <summary>
    /// Hides the whole container whenever the room is not producing, and otherwise copies
    /// ProductionProgress into the slider each frame. It does nothing unless all three references
    /// are set.
    /// </summary>
    private void Update()
    {
        if (targetRoom == null || progressSlider == null || visualContainer == null) return;

        // ЛОГИКА СКРЫТИЯ: если цикл не запущен — выключаем весь объект и выходим
        if (!targetRoom.IsCurrentlyWorking)
        {
            if (visualContainer.activeSelf)
            {
                visualContainer.SetActive(false);
            }
            return;
        }

        // ЛОГИКА ПОКАЗА: если цикл идет — включаем объект и отсылаем данные аккумулятора в шкалу
        if (!visualContainer.activeSelf)
        {
            visualContainer.SetActive(true);
        }

        progressSlider.value = targetRoom.ProductionProgress;
    }
}
