using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Forwards pointer enter and exit from this visual part to the settler it belongs to, so hovering
/// any part counts as hovering the settler.
/// </summary>
public class PioneerUIBridge : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private PioneerBase mainPioneer;

    // Привязывает мост к поселенцу
    public void Init(PioneerBase pioneer)
    {
        mainPioneer = pioneer;
    }

    // Мышка навелась на объект
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (mainPioneer != null) mainPioneer.OnPointerEnter(eventData);
    }

    // Мышка ушла с объекта
    public void OnPointerExit(PointerEventData eventData)
    {
        if (mainPioneer != null) mainPioneer.OnPointerExit(eventData);
    }
}
