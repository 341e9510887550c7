/*
 * Two serializable pairs: a resource asset reference with an amount, and a building asset with how
 * many of it must exist.
 */
using UnityEngine;

[System.Serializable]
public struct ResourceCost
{
    public ResourceData Resource;
    public int Amount;
}
[System.Serializable]
public struct ConstructionObjective
{
    [Tooltip("Ссылка на ScriptableObject данных этой комнаты")]
    public BuildingData buildingData;
    [Tooltip("Сколько таких построек нужно иметь на карте")]
    public int requiredCount;
}
