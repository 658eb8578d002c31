// The two level scenes, built in code as the engine would load them; the first holds the tutorial.
using UnityEngine;
using static SceneKit;

public static class LevelScene
{
    public static void Build(bool tutorial)
    {
        Obj("Main Camera").Add<Camera>().tag = "MainCamera";
    }
}
