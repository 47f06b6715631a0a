/*
 * The start, doing the engine's part: BuildScene puts into a scene what the Unity scene holds (the
 * camera with ScreenCapturer, the wall with its shared material, a directional light, the two camera
 * anchors and the Generator, whose serialized fields are set by name as scene loading does), and
 * Main plays it for the number of frames given, or on and on when none is given.
 */
using System.Reflection;
using UnityEngine;

public static class Program {

    public static void Main(string[] args) {
        BuildScene();
        for (int frame = 0; args.Length == 0 || frame < int.Parse(args[0]); frame++) {
            Engine.Step();
        }
    }

    /// <summary>
    /// Returns the wall's shared material.
    /// </summary>
    public static Material BuildScene() {
        var cameraObject = new GameObject("Camera");
        var camera = cameraObject.AddComponent<Camera>();
        SetFields(cameraObject.AddComponent<ScreenCapturer>(), ("_camera", camera));

        var wall = new GameObject("Wall").AddComponent<MeshRenderer>();
        wall.sharedMaterial = new Material();
        var light = new GameObject("Directional Light").AddComponent<Light>();
        var cameraStart = new GameObject("Camera Start").transform;
        cameraStart.position = new Vector3(0, 1, -6);
        var cameraEnd = new GameObject("Camera End").transform;
        cameraEnd.position = new Vector3(0, 1, -3);

        SetFields(new GameObject("Generator").AddComponent<Generator>(),
            ("_cameraTransf", cameraObject.transform), ("_camera", camera), ("_meshRenderer", wall),
            ("_directionalLight", light), ("_directionalLight_transf", light.transform),
            ("_lerpCurve01", AnimationCurve.Linear(0, 0, 1, 1)), ("_cameraStart", cameraStart), ("_cameraEnd", cameraEnd));
        return wall.sharedMaterial;
    }

    private static void SetFields(object component, params (string name, object value)[] fields) {
        foreach (var (name, value) in fields) {
            component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
        }
    }
}
