using UnityEngine;
using UnityEngine.UI;

/// <summary>The "Menu" scene: the main menu with its three buttons, wired as the scene wires them.</summary>
public static class MenuScene
{
    public static void Build()
    {
        var camera = Kit.Obj("Main Camera", null, typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);

        var canvas = Kit.Ui("MenuCanvas", null, typeof(Canvas), typeof(CameraToCanvasBinder));
        var menu = Kit.Ui("MainMenu", canvas.transform, typeof(MainMenuUI)).GetComponent<MainMenuUI>();
        Kit.Text("Title", menu.transform, "SPACE BASE");
        Kit.Button("Story", menu.transform, "Сюжет", menu.PlayStoryMode);
        Kit.Button("Survival", menu.transform, "Выживание", menu.PlaySurvivalMode);
        Kit.Button("Exit", menu.transform, "Выход", menu.QuitGame);
    }
}
