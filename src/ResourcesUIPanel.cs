using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// КОНТРОЛЛЕР ВЕРХНЕЙ ПАНЕЛИ: Находится на родителе-контейнере (HorizontalLayoutGroup).
/// Собирает все дочерние ячейки, настраивает их выдачей паспортных данных ресурсов
/// и реагирует на изменения в складах через Action-подписки.
/// </summary>
public class ResourcesUIPanel : MonoBehaviour
{
    /// <summary>
    /// The panel reads visuals from this database; it must be assigned, or InitializePanel fails.
    /// </summary>
    [Header("Data References")]
    [SerializeField] private ResourceDatabase resourceDatabase; // Наш фасад базы данных

    // Словарь наших статичных подключенных ячеек шапки: ключ — тип ресурса, значение — компонент UI
    private Dictionary<ResourceType, ResourceUIElement> staticElements = new Dictionary<ResourceType, ResourceUIElement>();

    private void Start()
    {
        // Проверка готовности инвентаря базы перед инициализацией шапки
        if (MainBaseInventory.Instance == null) return;
        InitializePanel();
    }

    private void InitializePanel()
    {
        staticElements.Clear();

        // 1. Находим все дочерние статичные UI-элементы в панели (включая неактивные)
        ResourceUIElement[] childElements = GetComponentsInChildren<ResourceUIElement>(true);

        foreach (var element in childElements)
        {
            ResourceType type = element.TrackedType;

            // Only the first cell for each type is tracked; duplicates keep their default visuals
            // and never update.
            if (!staticElements.ContainsKey(type))
            {
                // 2. ВПРЫСКИВАЕМ ДАННЫЕ: Получаем ассет паспортных данных из фасада по типу ресурса
                ResourceData visualData = resourceDatabase.GetAsset(type);

                // Рисуем иконку и название единожды
                element.SetupVisuals(visualData);

                // Ставим текущую цифру из реального главного инвентаря
                int startingAmount = MainBaseInventory.Instance.GetResourceCount(type);
                element.UpdateCount(startingAmount);

                staticElements.Add(type, element);
            }
        }

        // Подписываемся на событие изменения глобальной базы
        MainBaseInventory.Instance.OnResourceChanged += OnBaseResourceChanged;
    }

    private void OnBaseResourceChanged(ResourceType type, int newAmount)
    {
        // Если в шапке есть ячейка для изменившегося ресурса — обновляем только ее цифру
        if (staticElements.TryGetValue(type, out ResourceUIElement targetElement))
        {
            // Resource types with no cell in the panel are ignored.
            targetElement.UpdateCount(newAmount);
        }
    }

    private void OnDestroy()
    {
        // Отписываемся от глобального события при уничтожении или переходе на другую сцену
        if (MainBaseInventory.Instance != null)
        {
            MainBaseInventory.Instance.OnResourceChanged -= OnBaseResourceChanged;
        }
    }
}
