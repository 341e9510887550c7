using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Window for one expedition location: shows its info, offers the two choices while a squad is
/// present and uncleared, then shows loot and a send-home button.
/// </summary>
public class ExpeditionLocationWindowUI : MonoBehaviour
{
    [Header("Static Info")]
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI descriptionText;
    public Image locationIcon;

    [Header("Interaction Buttons")]
    public Button buttonChoiceA;
    public TextMeshProUGUI textChoiceA;
    public Button buttonChoiceB;
    public TextMeshProUGUI textChoiceB;
    public Button buttonSendHome;

    [Header("Rewards Display (ShopCostElementUI)")]
    [SerializeField] private GameObject rewardPrefab;        // Префаб из Image + TMP_Text
    [SerializeField] private Transform rewardContainer;      // Горизонтальный контейнер наград
    [SerializeField] private ResourceDatabase resourceDatabase; // База для получения спрайтов по типам

    private ExpeditionLocation currentLoc;
    private List<GameObject> spawnedRewards = new List<GameObject>(); // Список заспавненных динамических иконок

    /// <summary>
    /// Every element is reset here because the same window object is reused for each location it
    /// opens.
    /// </summary>
    public void Setup(ExpeditionLocation location)
    {
        currentLoc = location;

        // 1. Прячем кнопку приказа отряду домой
        buttonSendHome.gameObject.SetActive(false);

        // Очищаем старые награды при открытии окна
        ClearSpawnedRewards();

        // 2. Обновляем заголовки (используем готовый data.locationName из SO)
        if (location.data != null)
        {
            if (location.IsCleared)
            {
                titleText.text = location.data.locationName + " (Исследовано)";
                // Выводим сохраненный итоговый текст
                descriptionText.text = !string.IsNullOrEmpty(location.clearedOutcomeText)
                    ? "Вы обыскали это место.\n\nИтог: " + location.clearedOutcomeText
                    : "Эта локация была полностью зачищена экспедицией.";

                // Если отряд находится здесь — предлагаем увести его домой
                if (location.PresentSquad != null)
                {
                    // A cleared location with a squad still present gets only the send-home
                    // button; choices stay hidden below.
                    ConfigureSendHomeButton();
                }
            }
            else
            {
                titleText.text = location.data.locationName;
                descriptionText.text = location.data.description;
            }

            // Установка иконки, если она задана в конфиге
            if (locationIcon != null)
            {
                if (location.data.icon != null)
                {
                    locationIcon.gameObject.SetActive(true);
                    locationIcon.sprite = location.data.icon;
                }
                else
                {
                    locationIcon.gameObject.SetActive(false);
                }
            }
        }

        // 3. Обработка активных выборов
        if (location.PresentSquad != null && !location.IsCleared)
        {
            buttonChoiceA.gameObject.SetActive(true);
            buttonChoiceB.gameObject.SetActive(true);

            // With no data the buttons show placeholder text and a click takes a choice with no
            // rewards.
            textChoiceA.text = location.data != null ? location.data.choiceA.description : "Выбор А";
            textChoiceB.text = location.data != null ? location.data.choiceB.description : "Выбор В";
            ExpeditionChoice noRewards = new ExpeditionChoice { rewards = new List<ResourceCost>() };

            // Listeners are removed first; otherwise each reopening would stack another handler
            // and one click would run several choices.
            buttonChoiceA.onClick.RemoveAllListeners();
            buttonChoiceA.onClick.AddListener(() => ExecuteChoice(location.data != null ? location.data.choiceA : noRewards));

            buttonChoiceB.onClick.RemoveAllListeners();
            buttonChoiceB.onClick.AddListener(() => ExecuteChoice(location.data != null ? location.data.choiceB : noRewards));
        }
        else
        {
            // Скрываем кнопки выбора (либо локация уже зачищена, либо отряда здесь вообще нет)
            buttonChoiceA.gameObject.SetActive(false);
            buttonChoiceB.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs at most once per location: it clears the location, and Setup never shows the choices
    /// for a cleared one.
    /// </summary>
    private void ExecuteChoice(ExpeditionChoice choice)
    {
        // Guards against a click after the squad has left or the window lost its location.
        if (currentLoc == null || currentLoc.PresentSquad == null) return;

        // Мы вливаем выбранные награды в инвентарь локации
        currentLoc.Inventory.SetupRewards(choice.rewards);

        // А затем всё ссыпаем в инвентарь текущего отряда
        currentLoc.Inventory.TransferAllToSquad(currentLoc.PresentSquad.Inventory);

        // Генерация визуальных иконок лута
        GenerateRewardVisuals(choice.rewards);

        // Полная зачистка локации после первого взаимодействия и сохранение outcomeText
        currentLoc.ClearLocation(choice.outcomeText);

        // Визуально выводим результат в этом же окне
        descriptionText.text = choice.outcomeText;

        // Скрываем кнопки выбора А и В, переключаем на кнопку "Домой"
        buttonChoiceA.gameObject.SetActive(false);
        buttonChoiceB.gameObject.SetActive(false);

        ConfigureSendHomeButton();
    }

    /// <summary>
    /// Спавнит иконки наград внутрь контейнера и заполняет их данными через готовый ShopCostElementUI.
    /// </summary>
    private void GenerateRewardVisuals(List<ResourceCost> rewards)
    {
        // Old icons are removed first so rewards from an earlier visit never pile up in the
        // container.
        ClearSpawnedRewards();

        if (rewardPrefab == null || rewardContainer == null || rewards == null) return;

        foreach (ResourceCost reward in rewards)
        {
            // Entries without a resource are skipped, so the icon count can be lower than the
            // reward count.
            if (reward.Resource == null) continue;

            // Спавним префаб внутри контейнера
            GameObject go = Instantiate(rewardPrefab, rewardContainer);
            spawnedRewards.Add(go);

            // Находим компонент, который красит иконку и выводит текст количества
            if (go.TryGetComponent<ShopCostElementUI>(out ShopCostElementUI costUI))
            {
                // Находим в базе правильную картинку по типу ресурса
                var visualData = resourceDatabase != null ? resourceDatabase.GetAsset(reward.Resource.Type) : null;

                // visualData may be null when the database is unset or lacks this type;
                // ShopCostElementUI receives it as is.
                costUI.Setup(visualData, reward.Amount);
            }
        }
    }

    /// <summary>
    /// Очищает заспавненные ранее иконки наград.
    /// </summary>
    private void ClearSpawnedRewards()
    {
        foreach (var go in spawnedRewards)
        {
            // The null check skips icons already destroyed elsewhere, since Unity treats those as
            // null.
            if (go != null) Destroy(go);
        }
        spawnedRewards.Clear();
    }

    /// <summary>
    /// Настраивает кнопку "Забрать отряд домой" и подключает её к планированию возврата.
    /// </summary>
    private void ConfigureSendHomeButton()
    {
        buttonSendHome.gameObject.SetActive(true);
        buttonSendHome.onClick.RemoveAllListeners();
        buttonSendHome.onClick.AddListener(() =>
        {
            if (currentLoc != null && currentLoc.PresentSquad != null)
            {
                // Disables the location's own map button so the squad cannot be sent back there
                // while returning.
                if (currentLoc.TryGetComponent<Button>(out var mapBtn))
                    mapBtn.interactable = false;

                currentLoc.PresentSquad.SendToLocation(ExpeditionManager.Instance.mainBaseLocation);
            }
            ClearSpawnedRewards();
            // The window hides itself; it is reopened through OpenLocationWindow.
            this.gameObject.SetActive(false);
        });
    }
}
