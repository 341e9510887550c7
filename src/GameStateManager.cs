using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Центральный менеджер состояний игры (Singleton State Machine).
/// Переключает игру между Меню, Игрой и Паузой.
/// </summary>
public class GameStateManager : MonoBehaviour
{
    /// <summary>
    /// Singleton owner of the game state; duplicate managers destroy themselves in Awake.
    /// </summary>
    public static GameStateManager Instance;

    public BaseGameState CurrentState { get; private set; }

    // Кэшируем обработчики состояний
    private MainMenuState _mainMenuState;
    private GameplayState _gameplayState;
    private PauseState _pauseState;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // Инициализируем состояния заранее
        _mainMenuState = new MainMenuState(this);
        _gameplayState = new GameplayState(this);
        _pauseState = new PauseState(this);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Start()
    {
        // Стартуем сразу в игровом состоянии
        SwitchToGameplay();
    }

    private void Update()
    {
        // Делегируем обновление текущему активному состоянию
        CurrentState?.UpdateState();
    }

    /// <summary>
    /// Заменяет текущее состояние на новое с вызовом методов входа и выхода.
    /// </summary>
    public void ChangeState(BaseGameState state)
    {
        // The old state exits before the new one enters, so pause's exit can restore time scale
        // before the next state runs; passing null only exits.
        CurrentState?.ExitState();
        CurrentState = state;
        CurrentState?.EnterState();
    }

    public void SwitchToGameplay()
    {
        ChangeState(_gameplayState);
    }

    public void SwitchToMainMenu()
    {
        ChangeState(_mainMenuState);
    }

    public void SwitchToPause()
    {
        ChangeState(_pauseState);
    }
}
