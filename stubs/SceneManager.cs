// A plain stand-in for the Unity engine: scenes, built again by the builder the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name;
}

// The host registers each scene's builder under its name.
public static class SceneManager
{
    public static readonly Dictionary<string, Action> builders = new();
    internal static string active, next;

    public static Scene GetActiveScene() => new Scene { name = active };
    public static void LoadScene(string name) => next = name;
}
