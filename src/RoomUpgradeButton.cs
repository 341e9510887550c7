using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class RoomUpgradeButton : MonoBehaviour
{
    [Header("Связь с комнатой")]
    [SerializeField] private RoomBase targetRoom;

    private Button button;

    private void Awake()
    {
        button = GetComponent<Button>();

        // Автоматический поиск родительской комнаты, если прямая ссылка не задана
        if (targetRoom == null)
        {
            targetRoom = GetComponentInParent<RoomBase>();
        }

        button.onClick.AddListener(OnButtonClicked);
    }

    private void Start()
    {
        RefreshVisibility();
    }

    // Метод для проверки и скрытия кнопки, если уровень комнаты достиг максимума
    public void RefreshVisibility()
    {
        if (targetRoom == null) return;

        // Если комната НЕ на максимальном уровне — показываем, иначе — полностью скрываем
        gameObject.SetActive(!targetRoom.IsMaxLevel);
    }

    private void OnButtonClicked()
    {
        if (targetRoom == null) return;

        // Если окно ещё не зарегистрировалось — ищем его среди всех объектов, включая неактивные
        if (UpgradeWindowUI.Instance == null)
        {
            UpgradeWindowUI[] windows = Resources.FindObjectsOfTypeAll<UpgradeWindowUI>();
            UpgradeWindowUI window = windows.Length > 0 ? windows[0] : null;
            if (window != null)
            {
                window.OpenWindow(targetRoom, this);
            }
            return;
        }

        UpgradeWindowUI.Instance.OpenWindow(targetRoom, this);
    }
}
