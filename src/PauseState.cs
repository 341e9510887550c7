using UnityEngine;

/// <summary>
/// Состояние Паузы.
/// </summary>
public class PauseState : BaseGameState
{
    public PauseState(GameStateManager manager) : base(manager) { }

    public override void EnterState()
    {
        // Останавливаем игровое время
        Time.timeScale = 0f;
    }

    public override void UpdateState() { }

    public override void ExitState()
    {
        // Возвращаем скорость времени, которую выбрал игрок
        if (DayManager.Instance != null)
        {
            // Restores the player's chosen speed; without a DayManager, time stays at zero after
            // the pause ends.
            Time.timeScale = DayManager.Instance.LastGameSpeed;
        }
    }
}
