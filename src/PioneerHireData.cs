/*
 * Stores the settings for hiring one pioneer as a Unity asset, created from the SpaceBase menu. It
 * holds the icon, role choices, default name, resource cost and the prefab to spawn.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewPioneerHireData", menuName = "SpaceBase/Pioneer Hire Data")]
public class PioneerHireData : ScriptableObject
{
    public Sprite DefaultIcon;

    [Header("Квалификация")]
    public List<PioneerRole> Roles; // Выбор специализаций из списка

    public string DefaultName = "Новый Пионер";

    [Header("Стоимость найма")]
    public List<ResourceCost> HireCost;

    [Header("Префаб персонажа")]
    public GameObject PioneerPrefab;
}
