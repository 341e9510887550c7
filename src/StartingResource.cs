/// <summary>
/// Serializable pair of a ResourceType enum value and its starting amount.
/// </summary>
[System.Serializable]
public struct StartingResource
{
    public ResourceType Resource;
    public int Amount;
}
