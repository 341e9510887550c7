/*
 * Floating resource popup that shows a signed amount with an icon, drifts upward, fades linearly
 * and destroys itself when lifetime runs out.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class WorldResourcePopup : MonoBehaviour
{
    [Header("Компоненты")]
    [SerializeField] private TMP_Text amountText;
    [SerializeField] private Image resourceIcon;
    [SerializeField] private AnimationCurve fadeCurve;

    [Header("Настройки анимации")]
    [SerializeField] private float moveSpeed = 1.5f;
    [SerializeField] private float lifetime = 1.2f;

    private CanvasGroup canvasGroup;
    private float timer = 0f;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        // Adds a CanvasGroup when none exists, so fading works on any prefab.
        if (canvasGroup == null) canvasGroup = gameObject.AddComponent<CanvasGroup>();
    }

    /// <summary>
    /// The sign comes from isProduction, not from amount: true gives a green "+" and false a red
    /// "-".
    /// </summary>
    public void Setup(int amount, Sprite icon, bool isProduction)
    {
        if (resourceIcon != null) resourceIcon.sprite = icon;

        if (amountText != null)
        {
            if (isProduction)
            {
                amountText.text = $"+{amount}";
                amountText.color = new Color(0.42f, 0.80f, 0.47f); // Зеленый цвет
            }
            else
            {
                amountText.text = $"-{amount}";
                amountText.color = new Color(1.0f, 0.42f, 0.42f); // Красный цвет
            }
        }
    }

    private void Update()
    {
        // Полет вверх
        transform.Translate(Vector3.up * moveSpeed * Time.deltaTime);

        // Растворение по времени
        timer += Time.deltaTime;
        // Alpha is 1 minus this value. With lifetime 1.2, alpha is 0.5 at 0.6 seconds and 0 at 1.2
        // seconds.
        float lifeProgress = timer / lifetime;

        if (canvasGroup != null)
        {
            canvasGroup.alpha = 1f - lifeProgress; // Линейное исчезновение
        }

        // Destroyed on the first frame whose accumulated time reaches lifetime.
        if (timer >= lifetime)
        {
            Destroy(gameObject);
        }
    }
}
