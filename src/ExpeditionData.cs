using UnityEngine;
using System.Collections.Generic;

public enum ExpeditionLocationType
{
    ResourceSource, // Точки сбора ресурсов (Скалы, Кратеры, Завалы руды)
    /// <summary>
    /// Exploring these camps leads on to further routes.
    /// </summary>
    AbandonedCamp,  // Заброшенные лагеря (Ведут на доп. маршруты при исследовании)
    Landmark,       // Просто красивые пейзажи или детали лагеря
    MainBase        // Ваше текущее местоположение базы
}

[System.Serializable]
public struct ExpeditionChoice
{
    public string description;
    public string outcomeText;
    /// <summary>
    /// Resources granted when this choice is taken.
    /// </summary>
    public List<ResourceCost> rewards;
}
