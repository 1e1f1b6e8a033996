// Stand-in for UnityEngine.SceneManagement: the host registers its scenes here, each with the code that builds it.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    /// <summary>The scenes in build order.</summary>
    public static readonly List<(string name, Action build)> scenes = new();
    public static string activeScene;
    internal static int? next;

    /// <summary>Takes effect at the end of the frame.</summary>
    public static void LoadScene(int sceneBuildIndex) => next = sceneBuildIndex;
    public static void LoadScene(string sceneName) => next = scenes.FindIndex(s => s.name == sceneName);
}
