using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "ResourceDatabase", menuName = "Scriptable Objects/Resource Database")]
public class ResourceDatabase : ScriptableObject
{
    // Список ассетов задан в инспекторе и уже привязан к типам
    [SerializeField] private List<ResourceData> allResources;

    /// <summary>
    /// Built once on first use; changes to the list after that are not picked up.
    /// </summary>
    private Dictionary<ResourceType, ResourceData> _dbDictionary;

    // Инициализация словаря (запускается автоматически при первом обращении)
    public void Initialize()
    {
        _dbDictionary = new Dictionary<ResourceType, ResourceData>();

        foreach (var data in allResources)
        {
            // Null entries are skipped, and a repeated Type keeps its first asset.
            if (data != null && !_dbDictionary.ContainsKey(data.Type))
            {
                _dbDictionary.Add(data.Type, data);
            }
        }
    }

    // Публичный фасад для получения данных ресурса
    public ResourceData GetAsset(ResourceType type)
    {
        // Ленивая загрузка: если словарь еще не собран, собираем его в моменте
        if (_dbDictionary == null) Initialize();

        // Если данные по этому ресурсу найдены — возвращаем их
        if (_dbDictionary.TryGetValue(type, out ResourceData data))
        {
            // Returns null for a type with no asset, so callers must handle null.
            return data;
        }

        // Если ресурс забыли добавить в ассет — возвращаем null.
        return null;
    }
}
