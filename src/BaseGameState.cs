/// <summary>
/// Абстрактный базовый класс для всех игровых состояний.
/// </summary>
public abstract class BaseGameState
{
    /// <summary>
    /// Every state can reach the manager to ask for transitions.
    /// </summary>
    protected GameStateManager Manager;

    protected BaseGameState(GameStateManager manager)
    {
        Manager = manager;
    }

    public abstract void EnterState();
    public abstract void UpdateState();
    public abstract void ExitState();
}
