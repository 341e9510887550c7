/*
 * A RoomBase that mirrors one of the hub's life-support costs, food or ice, in its own
 * productionSettings consumption fields. Room_Hub creates it as a child and calls Initialize, then
 * calls UpdateProxyValues to recompute the per-tick amount from the parent hub.
 */
using UnityEngine;

public class Room_HubResourceProxy : RoomBase
{
    private Room_Hub parentHub;
    private ResourceType trackedType;
    private bool isDynamicFood;
    
    public bool IsCurrentlyWorking => true;
    public bool canProduceResources => true;
    public bool IsActive => true;

    /// <summary>
    /// Disables any Collider2D so the proxy gets no pointer events, and marks it to work in storms.
    /// </summary>
    public void Initialize(Room_Hub hub, ResourceType resourceType, float tickDuration, bool isFood)
    {
        this.parentHub = hub;
        this.trackedType = resourceType;
        this.isDynamicFood = isFood;
        
        if (TryGetComponent<Collider2D>(out var col)) col.enabled = false;

        this.name = $"[System_Proxy] Hub_{resourceType}_Consumption_Mirror";

        this.runtimeBaseTickDuration = tickDuration;
        this.productionSettings.ConsumedResourceType = this.trackedType;
        this.productionSettings.DoesWorkInStorm = true; 

        UpdateProxyValues();
    }

    /// <summary>
    /// Destroys itself once the parent hub is gone. Food uses the base-wide population times
    /// FoodPerPioneer, with the same occupant fallback as the hub; ice copies the hub's fixed
    /// amount.
    /// </summary>
    public void UpdateProxyValues()
    {
        if (parentHub == null)
        {
            Destroy(gameObject);
            return;
        }

        if (isDynamicFood)
        {
            int dynamicPopulation = 0;
            if (GameManager.Instance != null)
            {
                dynamicPopulation = GameManager.Instance.GetTotalBasePioneersCount();
            }
            if (dynamicPopulation <= 0) dynamicPopulation = parentHub.CurrentOccupants;

            this.productionSettings.ResourceConsumptionPerTick = dynamicPopulation * Room_Hub.FoodPerPioneer;
        }
        else
        {
            this.productionSettings.ResourceConsumptionPerTick = parentHub.IceConsumptionPerTick;
        }
        
        RecalculateProductionSpeed();
    }

    protected override string BuildRoomTooltipText()
    {
        return string.Empty;
    }
}
