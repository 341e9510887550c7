using UnityEngine;

[CreateAssetMenu(fileName = "ResourceData", menuName = "Scriptable Objects/ResourceData")]
public class ResourceData : ScriptableObject
{
    [Header("Identity")]
    public ResourceType Type; // Привязка к ResourceType ТОЛЬКО один, по-другому никак!
    public string DisplayName;

    [Header("Visuals")]
    public Sprite Icon;       // Для ячеек склада, корзин отрядов и найденной добычи

    [Header("Description")]
    [TextArea(2, 4)]
    public string Description;

    /// <summary>
    /// Converted to a hex colour for the tooltip title.
    /// </summary>
    public Color DisplayColor = Color.white; // Цвет текста в тултипах (например, для золота)
}
