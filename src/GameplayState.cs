/*
 * Gameplay state whose enter, update and exit hooks are empty, so switching to it only changes
 * CurrentState.
 */
using UnityEngine;

/// <summary>
/// Основное состояние игрового процесса.
/// </summary>
public class GameplayState : BaseGameState
{
    public GameplayState(GameStateManager manager) : base(manager) { }

    public override void EnterState() { }

    public override void UpdateState() { }

    public override void ExitState() { }
}
