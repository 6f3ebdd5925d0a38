using System.Linq;
using StartApp;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The engine and the stand-ins are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts each case from a fresh engine and fresh stand-ins, on the example's scene.
public static class Play {
    public static Scene Launch(params (string key, int value)[] saved) {
        EngineLoop.Reset();
        StartAppWrapper.Reset();
        Advertisement.Reset();
        foreach ((string key, int value) in saved) {
            PlayerPrefs.SetInt(key, value);
        }
        Scene scene = Scene.Build();
        scene.Load();
        return scene;
    }

    public static void Run(this Scene scene, params string[] lines) {
        foreach (string line in lines) {
            Assert.True(scene.Run(line), line);
        }
    }

    public static void Shows(this Scene scene, params string[] expected) {
        string[] screen = scene.Screen().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
        foreach (string line in expected) {
            Assert.Contains(line, screen);
        }
    }
}
