/*
 * Asset holding a location's display data, its two choices, and a base travel time in seconds that
 * locations and squads divide by a squad's speed multiplier.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewLocationData", menuName = "Expedition/Location Data")]
public class ExpeditionLocationData : ScriptableObject
{
    public string locationName;
    public ExpeditionLocationType type;
    public Sprite icon;
    [TextArea(3, 5)] public string description;
    public ExpeditionChoice choiceA;
    public ExpeditionChoice choiceB;

    [Header("Travel Settings")]
    public float baseTravelDuration = 30.0f; // Базовое время пути в секундах для этой точки
}
