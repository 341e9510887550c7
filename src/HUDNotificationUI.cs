using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Arrival banner: listens for squad arrivals and offers a button that opens the map.
/// </summary>
public class HUDNotificationUI : MonoBehaviour
{
    public TextMeshProUGUI notificationText; // Текст в алерте
    public Button openMapButton; // Кнопка открытия карты

    /// <summary>
    /// Subscribing in Awake rather than OnEnable keeps the banner listening after Start hides it.
    /// </summary>
    void Awake()
    {
        // Мы подписываем метод ПРОГРАММНО, а не через инспектор!
        ExpeditionManager.OnSquadArrivedNotification += ShowNotification;

        if (openMapButton != null)
        {
            openMapButton.onClick.AddListener(OnOpenMapPressed);
        }
    }

    void Start()
    {
        // Убеждаемся, что при старте игры алерт выключен
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The event is static, so without unsubscribing it would keep calling a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        // Обязательная отписка при уничтожении объекта, чтобы избежать утечек памяти
        ExpeditionManager.OnSquadArrivedNotification -= ShowNotification;
        if (openMapButton != null)
        {
            openMapButton.onClick.RemoveListener(OnOpenMapPressed);
        }
    }

    // Метод должен называться в точности как вызывается в Action: ShowNotification
    private void ShowNotification(ExpeditionSquad squad)
    {
        // Reactivates the banner; a new arrival replaces the text of the last one.
        if (squad == null) return;

        // Включаем (или обновляем) плашку
        gameObject.SetActive(true);

        if (notificationText != null)
        {
         // Если отряд вернулся на главную базу
            if (squad.CurrentLocation != null && squad.CurrentLocation.IsMainBase)
            {
             notificationText.text = squad.squadName + " вернулся домой с добычей!";
            }
            else
            {
              // Если отряд прибыл в локацию
                string locName = (squad.CurrentLocation != null && squad.CurrentLocation.data != null)
                ? squad.CurrentLocation.data.locationName
                : "точку интереса";

                notificationText.text = "Отряд [" + squad.squadName + "] прибыл в " + locName + "!";
        }
    }
}

    // Метод для клика по нашей кнопке на плашке
    private void OnOpenMapPressed()
    {
        // This toggles, so if the map is already open, pressing the button closes it.
        ExpeditionMapUI.Instance.ToggleMap(); // Открываем карту
        gameObject.SetActive(false); // Прячем плашку-колокольчик
    }
}
