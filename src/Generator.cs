/*
 * Runs an endless loop that builds a random wall scene and has ScreenCapturer save it twice, first
 * with the crack textures blanked and then with cracks applied. Start caches the shared wall
 * material and the texture folders, then starts Lerp_crtn. Each scene begins with Respawn, which
 * randomizes the camera path, the light, the wall textures and the shader offsets, rotations and
 * displacement. ReassignCracks_toShader then swaps only the crack textures on that same material
 * for the second shot. All textures are read from disk at runtime through LoadPNG.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Generator : MonoBehaviour {

    [SerializeField]
    private Transform _cameraTransf;

    [SerializeField]
    private Camera _camera;

    [SerializeField]
    private MeshRenderer _meshRenderer;

    [Space(10)]
    [SerializeField]
    private Light _directionalLight;

    [SerializeField]
    private Transform _directionalLight_transf;

    [Space(10)]
    [SerializeField]
    private float _cameraLerpDuration = 0.5f;

    [SerializeField]
    private AnimationCurve _lerpCurve01;

    [SerializeField]
    private Transform _cameraStart;

    [SerializeField]
    private Transform _cameraEnd;

    [SerializeField]
    private float _camera_startPos_radius = 1;

    [SerializeField]
    private float _camera_endPos_radius = 1;

    [Header("allowed range that RGB channels can deviate away from 1.0, for directoinal lighting")]
    [SerializeField]
    private float _rgb_deviation = 0.05f;

    private string _wall_texPath;
    private string _wallDisplace_texPath;
    private string _wallCracks_texPath;

    /// <summary>
    /// Shared material, so every value set on it reaches all renderers that use it.
    /// </summary>
    private Material _wallMat;

    private Texture2D _whiteTexture;

    //------------------

    private string _folder_noCracks = "/output/noCracks/";
    private string _folder_withCracks = "/output/withCracks/";

    void Start() {
        _wallMat = _meshRenderer.sharedMaterial;
        _wall_texPath = Application.dataPath + "/_gm/Textures/Surfaces/";
        _wallDisplace_texPath = Application.dataPath + "/_gm/Textures/Wall Perlin Noise/";
        _wallCracks_texPath = Application.dataPath + "/_gm/Textures/Cracks/";

        _whiteTexture = Texture2D.whiteTexture; // white texture, makes cracks invisible
        StartCoroutine(Lerp_crtn());
    }

    IEnumerator Lerp_crtn() {

        // iter counts passes: even passes take the no-cracks shot and odd passes take the cracks
        // shot. slowIter counts scenes, so noCracksN and cracksN share the same N.
        int iter = 0;
        int slowIter = 0;

        float startTime; 
        Vector3 startPos;
        Vector3 endPos;

        Respawn(out startTime, out startPos, out endPos);

        bool takeScreenshot = true;

        while (true) {

            // Example: with a duration of 0.5 and 0.25 s elapsed this gives 0.5. Clamping holds
            // the value at exactly 1 once the time has passed, which the arrival check relies on.
            float elapsed01 = (Time.time - startTime) / _cameraLerpDuration;
            elapsed01 = Mathf.Clamp01(elapsed01);
            float l = _lerpCurve01.Evaluate(elapsed01);
            _cameraTransf.position = Vector3.Lerp(startPos, endPos, l);

            // capture screenshot
            if (takeScreenshot) {
                takeScreenshot = false;

                // Example: iter 0 gives "/output/noCracks/noCracks0.png", iter 1 gives
                // "/output/withCracks/cracks0.png" and iter 2 gives
                // "/output/noCracks/noCracks1.png".
                string relativePathWithExten = iter % 2 == 0 ? _folder_noCracks : _folder_withCracks;
                relativePathWithExten += iter % 2 == 0 ? "noCracks" : "cracks";
                relativePathWithExten += slowIter.ToString() + ".png";

                ScreenCapturer.instance.TakeHiResShot(relativePathWithExten);
            }

            // update algo:
            yield return null;

            if (elapsed01 == 1) {
                // After an odd pass, the cracked shot of this scene is done, so a new scene is
                // built. After an even pass, the same path replays from its start with cracks
                // added.
                if (iter % 2 != 0) { 
                    // The textures loaded from disk for the finished scene are destroyed; the
                    // shared white texture stays.
                    foreach (var texName in new[] { "_MainTex", "_NormalMap", "_Crack0_dispTexture", "_Crack1_dispTexture" }) {
                        var tex = _wallMat.GetTexture(texName);
                        if (tex != null && tex != _whiteTexture) { Destroy(tex); }
                    }
                    Respawn(out startTime, out startPos, out endPos);
                    takeScreenshot = true;
                    iter++;
                    slowIter++;
                } else {
                    startTime = Time.time;
                    ReassignCracks_toShader(doCracks: true);
                    takeScreenshot = true;
                    iter++;
                }
            }
        }
    }

    /// <summary>
    /// The start time is set last, after the texture files are loaded, so the loading time is not
    /// counted as part of the camera move.
    /// </summary>
    private void Respawn(out float startTime_, out Vector3 startPos_, out Vector3 endPos_) {
        
        camera_start_end_pos(out startPos_, out endPos_);
        RndLighting();

        rnd_wallTexture(out Texture2D wall_diffuse, out Texture2D wall_normal);
        _wallMat.SetTexture("_MainTex", wall_diffuse);
        _wallMat.SetTexture("_NormalMap", wall_normal);

        ReassignCracks_toShader(doCracks: false);

        Vector4 wall_disp_offScale = new Vector4(UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.5f, 2.0f), UnityEngine.Random.Range(0.5f, 2.0f));
        Vector4 crack0_offset_scale = new Vector4(UnityEngine.Random.Range(-0.25f, 0.25f), UnityEngine.Random.Range(-0.25f, 0.25f), UnityEngine.Random.Range(0.7f, 3.5f), UnityEngine.Random.Range(0.7f, 3.5f));
        Vector4 crack1_offset_scale = new Vector4(UnityEngine.Random.Range(-0.25f, 0.25f), UnityEngine.Random.Range(-0.25f, 0.25f), UnityEngine.Random.Range(0.7f, 3.5f), UnityEngine.Random.Range(0.7f, 3.5f));
        _wallMat.SetVector("_Crack0_offset_scale", crack0_offset_scale);
        _wallMat.SetVector("_Crack1_offset_scale", crack1_offset_scale);
        _wallMat.SetVector("_Wall_Disp_offset_scale", wall_disp_offScale);

        _wallMat.SetFloat("_MainTexRotation", UnityEngine.Random.Range(0.0f, 2 * Mathf.PI));
        _wallMat.SetFloat("_Wall_Disp_rotation", UnityEngine.Random.Range(0.0f, 2 * Mathf.PI));
        _wallMat.SetFloat("_Crack0_rotation", UnityEngine.Random.Range(0.0f, 2 * Mathf.PI));
        _wallMat.SetFloat("_Crack1_rotation", UnityEngine.Random.Range(0.0f, 2 * Mathf.PI));

        // Wall displacement can take either sign, while crack displacement is always between -0.03
        // and -0.006.
        _wallMat.SetFloat("_WallDisplacement", UnityEngine.Random.Range(-0.05f, 0.05f));
        _wallMat.SetFloat("_CrackDisplacement", UnityEngine.Random.Range(-0.03f, -0.006f));

        startTime_ = Time.time;
    }

    // pass white textures to reset the cracks
    private void ReassignCracks_toShader(bool doCracks) {
        Texture2D crack0_tex, crack1_tex;
        if (doCracks) {
            rnd_crackTexture(out crack0_tex, out crack1_tex);
            if (UnityEngine.Random.Range(0, 2) == 0) {
                crack1_tex = _whiteTexture;
            }
        } else {
            crack0_tex = _whiteTexture;
            crack1_tex = _whiteTexture;
        }

        _wallMat.SetTexture("_Crack0_dispTexture", crack0_tex);
        _wallMat.SetTexture("_Crack1_dispTexture", crack1_tex);
    }

    private void camera_start_end_pos(out Vector3 startPos_, out Vector3 endPos_) {
        // Rotating the forward vector by random Euler angles puts each endpoint at a random point
        // at the given radius around its anchor transform.
        startPos_ = _cameraStart.position + Quaternion.Euler(RandomEuler(0.0f, 360.0f)) * Vector3.forward * _camera_startPos_radius;
        endPos_ = _cameraEnd.position + Quaternion.Euler(RandomEuler(0.0f, 360.0f)) * Vector3.forward * _camera_endPos_radius;
    }

    private void RndLighting() {
        _directionalLight_transf.rotation = Quaternion.Euler(RandomEuler(-60.0f, 60.0f));
        // Example: a deviation of 0.05 keeps each channel between 0.95 and 1, so the light is
        // close to white with a slight tint.
        _directionalLight.color = new Color(UnityEngine.Random.Range(1.0f - _rgb_deviation, 1.0f), UnityEngine.Random.Range(1.0f - _rgb_deviation, 1.0f), UnityEngine.Random.Range(1.0f - _rgb_deviation, 1.0f), 1.0f);
    }

    private Vector3 RandomEuler(float min, float max) {
        return new Vector3(UnityEngine.Random.Range(min, max), UnityEngine.Random.Range(min, max), UnityEngine.Random.Range(min, max));
    }

    private void rnd_wallTexture(out Texture2D diffuse_, out Texture2D normal_) {
        diffuse_ = null;
        normal_ = null;

        // If the folder is missing, both outputs stay null and are still assigned to the material.
        if (!Directory.Exists(_wall_texPath)) { return; }
        var dirs = Directory.GetDirectories(_wall_texPath);
        // Picks one surface subfolder at random; the index runs from 0 to the subfolder count
        // minus 1.
        int rndSurface_index = UnityEngine.Random.Range(0, dirs.Length);

        var files = Directory.GetFiles(dirs[rndSurface_index]);
        foreach (var f in files) {
            if (Path.GetExtension(f) == ".meta") { continue; }

            // A file whose name starts with 'd' is the diffuse map, and every other non-.meta file
            // is loaded as the normal map. If there are several, the last one read wins.
            if (Path.GetFileName(f)[0] == 'd') {
                diffuse_ = LoadPNG(f, false);
            } else { // "_n.png"
                normal_ = LoadPNG(f, isNormalmap: true);
            }
        }
    }

    private void rnd_crackTexture(out Texture2D crack0_, out Texture2D crack1_) {
        crack0_ = null;
        crack1_ = null;

        if (!Directory.Exists(_wallCracks_texPath)) { return; }

        var files = Directory.GetFiles(_wallCracks_texPath);
        List<string> imageFiles = new List<string>(files.Length);
        
        for (int i = 0; i < files.Length; i++) {
            // Skips Unity's .meta sidecar files so that only image files can be picked.
            if (Path.GetExtension(files[i]) == ".meta") { continue; }
            imageFiles.Add(files[i]);
        }
        files = null;

        // The two picks are independent and may be the same file.
        int rndCrack_index = UnityEngine.Random.Range(0, imageFiles.Count);
        int rndCrack_index2 = UnityEngine.Random.Range(0, imageFiles.Count);
        Debug.Log(imageFiles[rndCrack_index] + "  " + imageFiles[rndCrack_index2]);
        crack0_ = LoadPNG(imageFiles[rndCrack_index], false);
        crack1_ = LoadPNG(imageFiles[rndCrack_index2], false);
    }

    public static Texture2D LoadPNG(string filePath, bool isNormalmap) { 
        Texture2D tex = null;

        if (File.Exists(filePath)) {
            byte[] fileData = System.IO.File.ReadAllBytes(filePath);
            // The 2×2 size is a placeholder that LoadImage replaces with the image's size. linear
            // is set for normal maps so their data is not treated as sRGB color.
            tex = new Texture2D(2, 2, TextureFormat.ARGB32, mipChain: false, linear: isNormalmap);
            tex.LoadImage(fileData);
        }
        return tex;
    }
}
