// Test helpers: the example's scene, the game's private members, and what the game logs.
using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Scene {
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Builds the example's scene (PlayerPrefs in memory unless a file is given) and runs its Start.
    /// </summary>
    public static GameManager Start(string prefsPath = null) {
        GameManager game = Example.BuildScene(prefsPath);
        Example.Frames(2);
        return game;
    }

    public static T Get<T>(object target, string member) {
        Type type = target as Type ?? target.GetType();
        FieldInfo f = type.GetField(member, Any);
        return (T)(f != null ? f.GetValue(target is Type ? null : target) : type.GetProperty(member, Any).GetValue(target is Type ? null : target));
    }

    public static void Set(object target, string member, object value) { target.GetType().GetField(member, Any).SetValue(target, value); }

    public static object Call(object target, string method, params object[] args) { return target.GetType().GetMethod(method, Any).Invoke(target, args); }

    /// <summary>
    /// What the game writes to standard output while the action runs.
    /// </summary>
    public static string Log(Action action) {
        TextWriter old = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { action(); } finally { Console.SetOut(old); }
        return log.ToString();
    }
}
