using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton for the expedition map; it hides with a CanvasGroup rather than deactivating, so map
/// objects keep running.
/// </summary>
public class ExpeditionMapUI : MonoBehaviour
{
    public static ExpeditionMapUI Instance { get; private set; }

    [SerializeField] private TooltipUI tooltip;

    [Header("Windows & Visual Containers")]
    [SerializeField] private CanvasGroup mapVisualGroup; // Контейнер, в котором лежат все точки и линии карты

    public ExpeditionLocationWindowUI locationWindow; // Окно точки интереса

    public bool IsMapOpen { get; private set; } = false;

    void Awake()
    {
        // A second copy destroys itself, but the rest of Awake still runs on it.
        if (Instance == null) Instance = this;
        else Destroy(gameObject);

        // Закрываем все дочерние окна при старте игры
        locationWindow.gameObject.SetActive(false);

        // The map always starts hidden, matching IsMapOpen being false.
        SetMapVisibility(false); // Инициализируем скрытое состояние
    }

    public void ToggleMap()
    {
        IsMapOpen = !IsMapOpen;
        SetMapVisibility(IsMapOpen);

        // Управление тултипом и вложенными окнами при закрытии
        if (IsMapOpen)
        {
            // The global tooltip is turned off while the map is open and back on when it closes.
            tooltip.gameObject.SetActive(false);

            foreach (var squad in ExpeditionManager.Instance.activeSquads)
            {
                if (squad.CurrentState == SquadState.Traveling || squad.CurrentState == SquadState.Returning)
                {
                    // Moving squads are synced on opening, because their markers may have fallen
                    // behind while the map was hidden.
                    squad.SynchronizeVisualPosition();
                }
            }
        }
        else
        {
            tooltip.gameObject.SetActive(true);

            // Closing the map also closes any open location window.
            locationWindow.gameObject.SetActive(false);
        }
        
    }

    // Безопасно скрываем или показываем всю карту без разрыва логических циклов
    private void SetMapVisibility(bool visible)
    {
        if (mapVisualGroup == null) return;

        mapVisualGroup.alpha = visible ? 1f : 0f;
        // Without this, clicks would still hit points of a map with zero alpha.
        mapVisualGroup.blocksRaycasts = visible; // Чтобы нельзя было кликать по невидимой карте
        mapVisualGroup.interactable = visible;
    }

    public void OpenLocationWindow(ExpeditionLocation location)
    {
        // Activated before Setup so the window's objects are live while it is filled in.
        locationWindow.gameObject.SetActive(true);
        locationWindow.Setup(location);
    }
}
