/*
 * Renders the assigned camera into an off-screen render texture at resWidth × resHeight and writes
 * the pixels as a PNG under Application.dataPath. TakeHiResShot only stores the path and raises a
 * flag. The capture runs in the next LateUpdate, so at most one shot is taken per frame, and a
 * later request in the same frame replaces the stored path. Other scripts reach the component
 * through the static instance that Awake sets.
 */
using System.IO;
using UnityEngine;

public class ScreenCapturer : MonoBehaviour {
    public static ScreenCapturer instance { get; private set; }

    [SerializeField]
    private Camera _camera;

    public int resWidth = 2550;
    public int resHeight = 3300;

    private bool _takeHiResShot;
    private string _filePath_withExten = "";

    //--------------------

    public void TakeHiResShot(string relativePath_withExten) {
        _filePath_withExten = relativePath_withExten;
        _takeHiResShot = true;
    }

    private void LateUpdate() { 
        if (_takeHiResShot) {
            _takeHiResShot = false;

            RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
            _camera.targetTexture = rt;
            Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
            _camera.Render();
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            // Detaching the render texture after ReadPixels lets the camera draw to the screen
            // again before the texture is destroyed.
            _camera.targetTexture = null;
            RenderTexture.active = null; // added to avoid errors
            Destroy(rt);
            byte[] bytes = screenShot.EncodeToPNG();
            Destroy(screenShot);

            var filePath_withExten = Application.dataPath + "/" + _filePath_withExten;
            Directory.CreateDirectory(Path.GetDirectoryName(filePath_withExten));
            System.IO.File.WriteAllBytes(filePath_withExten, bytes);
            Debug.Log(string.Format("Took screenshot to: {0}", filePath_withExten));
        }
    }

    private void Awake() {
        // Singleton
        // If another ScreenCapturer exists, delete it!
        if (instance != null) {
            DestroyImmediate(this);
            return;
        }
        instance = this;
    }

}
