using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct LevelConfig
{
    public int LevelNumber;          // Уровень 1, 2, 3...
    /// <summary>
    /// This list holds the cost of reaching this level only, not a running total.
    /// </summary>
    public List<ResourceCost> UpgradeCost;   // Стоимость именно ЭТОГО апгрейда

    [Header("Room Stats At This Level")]
    public int MaxCapacity;          // Макс. хранилище на этом уровне
    public int AmountPerTick;        // Добыча за тик на этом уровне
    public float BaseTickDuration;   // Скорость (если апгрейд ускоряет комнату)
}

[System.Serializable]
public struct UpgradeSettings
{
    /// <summary>
    /// Each entry describes the room stats at one level, numbered by LevelNumber.
    /// </summary>
    public List<LevelConfig> LevelConfigs;
}
