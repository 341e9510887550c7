/*
 * Stores the data for one buildable room as a Unity asset, created from the SpaceBase menu.
 * RoomComponent reads the RoomBase component from Prefab the first time it is needed and keeps
 * that reference for later calls.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewBuildingData", menuName = "SpaceBase/Building Data")]
public class BuildingData : ScriptableObject
{
    public Sprite DefaultIcon;
    public string DisplayName;
    [TextArea(3, 5)]
    public string Description;

    [Header("Префаб комнаты")]
    public GameObject Prefab;

    [Header("Ограничения зоны")]
    public PlacementZone AllowedZone; // Где можно строить комнату

    /// <summary>
    /// Filled in lazily by RoomComponent. It is not serialized, so each loaded asset instance fills
    /// it again on first access.
    /// </summary>
    private RoomBase cachedRoom;

    public RoomBase RoomComponent
    {
        get
        {
            // With no Prefab the getter returns null. If the prefab has no RoomBase, the cache
            // stays null and GetComponent runs again on every access.
            if (cachedRoom == null && Prefab != null)
            {
                cachedRoom = Prefab.GetComponent<RoomBase>();
            }
            return cachedRoom;
        }
    }
}
