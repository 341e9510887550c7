using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuUI : MonoBehaviour
{
    [Header("Настройки загрузки сцены")]
    [Tooltip("Точное имя вашей игровой сцены")]
    [SerializeField] private string gameplaySceneName = "GameplayScene";

    /// <summary>
    /// Запустить моральный (сюжетный) режим. Подключить к OnClick кнопки "Story Mode / Старт".
    /// </summary>
    public void PlayStoryMode()
    {
        // The mode is written to the static store before loading, because this menu object goes
        // away with the scene change.
        GameSessionData.SelectedMode = GameMode.Story;
        Debug.Log("[Main Menu] Выбран Сюжетный режим. Данные сохранены в GameSessionData.");
        LoadGameplayScene();
    }

    /// <summary>
    /// Запустить хардкорный режим выживания. Подключить к OnClick кнопки "Survival Mode".
    /// </summary>
    public void PlaySurvivalMode()
    {
        GameSessionData.SelectedMode = GameMode.Survival;
        Debug.Log("[Main Menu] Выбран режим Выживания. Данные сохранены in GameSessionData.");
        LoadGameplayScene();
    }

    /// <summary>
    /// Вспомогательный метод загрузки игрового уровня.
    /// </summary>
    private void LoadGameplayScene()
    {
        // The name must match a scene in the build settings or loading fails.
        SceneManager.LoadScene(gameplaySceneName);
    }

    /// <summary>
    /// Закрыть приложение/игру. Подключить к OnClick кнопки "Exit Game".
    /// </summary>
    public void QuitGame()
    {
        Debug.Log("[Main Menu] Выход из приложения.");
        Application.Quit();
    }
}
