using UnityEngine;

public class CameraToCanvasBinder : MonoBehaviour
{
    /// <summary>
    /// Assumes a Canvas on the same object and a camera tagged MainCamera; either missing throws
    /// here.
    /// </summary>
    private void Start()
    {
        // Привязываем основную камеру к Canvas этого объекта
        GetComponent<Canvas>().worldCamera = Camera.main;
    }
}
