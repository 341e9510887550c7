/*
 * Serializable production parameters per room: which resource is produced and how much per tick,
 * how long a tick lasts, the pioneer role it needs, and what it consumes per tick.
 */
using UnityEngine;

[System.Serializable]
public struct ProductionSettings
{
    public ResourceType Resource;        // Производимый ресурс
    public PioneerRole RequiredRole;     // Роль пионера, необходимая для работы
    public int BaseAmountPerTick;
    public float BaseTickDuration;

    [Header("Resource Consumption")]
    public ResourceType ConsumedResourceType;
    /// <summary>
    /// Count of ConsumedResourceType used on each tick.
    /// </summary>
    public int ResourceConsumptionPerTick;

    [Tooltip("Работает ли эта комната во время Солнечной Бури? По умолчанию true.")]
    public bool DoesWorkInStorm;
}
