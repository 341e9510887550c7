/*
 * Main menu state. Entering it loads the scene named Menu, and its update and exit hooks do
 * nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Состояние Главного меню.
/// </summary>
public class MainMenuState : BaseGameState
{
    public MainMenuState(GameStateManager manager) : base(manager) { }

    public override void EnterState()
    {
        SceneManager.LoadScene("Menu");
    }

    public override void UpdateState() { }

    public override void ExitState() { }
}
