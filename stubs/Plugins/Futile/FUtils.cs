// Stand-in for the Futile 2D framework (plugin): sounds (no audio device: each is logged), seeded random numbers, letter quads.
using System;
using UnityEngine;

public static class FSoundManager {
    public static void PlaySound(string name) {
        Debug.Log("PlaySound " + name);
    }

    public static void PlaySound(string name, float volume, float pitch) {
        Debug.Log(FormattableString.Invariant($"PlaySound {name} volume {volume} pitch {pitch}"));
    }
}

public static class RXRandom {
    static System.Random _random = new System.Random();

    public static void SetSeed(int seed) {
        _random = new System.Random(seed);
    }

    /// <summary>From min up to max, max excluded (min when max is not above it).</summary>
    public static int Range(int min, int max) {
        return max > min ? _random.Next(min, max) : min;
    }

    public static float Range(float min, float max) {
        return min + Float() * (max - min);
    }

    /// <summary>0 up to int.MaxValue, never negative.</summary>
    public static int Int() {
        return _random.Next();
    }

    public static float Float() {
        return (float)_random.NextDouble();
    }
}

/// <summary>One letter's quad; only named by FLetterQuadLine, nothing is drawn.</summary>
public class FLetterQuad {
}
