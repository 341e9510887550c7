/*
 * Stores the main base's resources and keeps a list of registered rooms, from which it estimates a
 * resource's daily production and consumption. Each estimate sums, over the qualifying rooms,
 * DayManager.DayDuration divided by the room's tick length, times its per-tick amount, then rounds
 * to the nearest whole number.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Склад главной базы. Лёгкий наследник InventoryBase, чистый мозг экономики. 
/// </summary>
public class MainBaseInventory : InventoryBase
{
    public static MainBaseInventory Instance { get; private set; }

    // Реестр активных комнат
    private List<RoomBase> activeRooms = new List<RoomBase>();

    protected override void Awake()
    {
        base.Awake();
        // Runs after base.Awake, so starting resources are already loaded when Instance becomes
        // visible; a later instance overwrites it.
        Instance = this;
    }

    // Регистрация комнат
    public void RegisterRoom(RoomBase room) => activeRooms.Add(room);
    public void UnregisterRoom(RoomBase room) => activeRooms.Remove(room);

    /// <summary>
    /// Считает точный расход ресурса за день. 
    /// </summary>
    public int GetTotalConsumptionPerDay(ResourceType type)
    {
        float dynamicDailyConsumptionSum = 0f;

        foreach (var room in activeRooms)
        {
            if (room.IsCurrentlyWorking && room.ConsumedResourceType == type)
            {
                // A positive efficiency multiplies the tick length: tick 10 with efficiency 0.5
                // gives 5, so in a 300-second day 60 cycles at 2 per tick count as 120.
                float currentTick = room.CurrentTotalEfficiency > 0
                    ? room.CurrentTickDuration * room.CurrentTotalEfficiency
                    : room.CurrentTickDuration;

                if (room.ResourceConsumptionPerTick > 0 && currentTick > 0)
                {
                    float roomCyclesPerDay = DayManager.DayDuration / currentTick;
                    dynamicDailyConsumptionSum += roomCyclesPerDay * room.ResourceConsumptionPerTick;
                }
            }
        }
        return Mathf.RoundToInt(dynamicDailyConsumptionSum);
    }

    /// <summary>
    /// Считает точное итоговое производство ресурса за день.
    /// </summary>
    public int GetTotalProductionPerDay(ResourceType type)
    {
        float dynamicDailyProductionSum = 0f;

        foreach (var room in activeRooms)
        {
            // Unlike consumption, production also requires the room to be powered, and it uses the
            // unscaled tick duration.
            if (room.IsCurrentlyWorking && room.IsPowered && room.ProductionResource == type && room.CurrentAmountPerTick > 0 && room.CurrentTickDuration > 0)
            {
                float roomCyclesPerDay = DayManager.DayDuration / room.CurrentTickDuration;
                dynamicDailyProductionSum += roomCyclesPerDay * room.CurrentAmountPerTick;
            }
        }
        return Mathf.RoundToInt(dynamicDailyProductionSum);
    }
}
