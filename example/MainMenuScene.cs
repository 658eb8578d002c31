// The MainMenu scene, built in code as the engine would load it.
using UnityEngine;
using static SceneKit;

public static class MainMenuScene
{
    public static void Build()
    {
        Obj("Main Camera").Add<Camera>().tag = "MainCamera";
    }
}
