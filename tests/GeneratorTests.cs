/*
 * Runs the two scripts as the start joins them. Engine state is static, as in Unity, so the tests
 * run one at a time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Engine state is static, so each test first calls Play, which calls Engine.Reset to drop the
/// components and coroutines left by the test before.
/// </summary>
public class GeneratorTests {

    [Fact]
    public void LoadPNG_GivesTheImageSize_OrNullForAMissingFile() {
        // Each test gets a fresh temporary folder as Application.dataPath, so files written by one
        // test never show up in another.
        var dir = Directory.CreateTempSubdirectory().FullName;
        WritePng(dir + "/wall.png", 3, 2);

        var tex = Generator.LoadPNG(dir + "/wall.png", isNormalmap: false);

        Assert.Equal((3, 2), (tex.width, tex.height));
        // A missing file is expected to give null rather than throw.
        Assert.Null(Generator.LoadPNG(dir + "/missing.png", false));
    }

    [Fact]
    public void EachSceneIsSavedWithoutThenWithCracks() {
        var dir = Directory.CreateTempSubdirectory().FullName;
        // The three images get widths 3, 4 and 5, so each material slot can be told apart by width
        // alone.
        WritePng(dir + "/_gm/Textures/Surfaces/brick/diffuse.png", 3, 3);
        WritePng(dir + "/_gm/Textures/Surfaces/brick/brick_n.png", 4, 4);
        WritePng(dir + "/_gm/Textures/Cracks/crack.png", 5, 5);
        // Unity's sidecar files are text: loading one as a PNG throws.
        File.WriteAllText(dir + "/_gm/Textures/Surfaces/brick/brick_n.png.meta", "fileFormatVersion: 2");
        File.WriteAllText(dir + "/_gm/Textures/Cracks/crack.png.meta", "fileFormatVersion: 2");
        var material = Play(dir);

        var shots = new List<string>();
        var lastScene = new List<Texture>();
        // The 100-frame cap ends the loop even if fewer than four captures appear.
        for (int frame = 0; frame < 100 && shots.Count < 4; frame++) {
            Engine.Step();
            // Except keeps only files that are new since the last frame, so each capture is
            // checked once.
            foreach (var shot in Directory.GetFiles(dir + "/output", "*", SearchOption.AllDirectories).Except(shots)) {
                shots.Add(shot);
                var picture = Generator.LoadPNG(shot, false);
                // The size comes from resWidth and resHeight set in Play: 8 by 6.
                Assert.Equal((8, 6), (picture.width, picture.height));
                Assert.Equal(3, material.GetTexture("_MainTex").width);
                Assert.Equal(4, material.GetTexture("_NormalMap").width);
                var crack0 = material.GetTexture("_Crack0_dispTexture");
                if (shot.Contains("withCracks")) {
                    Assert.Equal(5, crack0.width);
                    lastScene = new List<Texture> { material.GetTexture("_MainTex"), material.GetTexture("_NormalMap"), crack0 };
                } else {
                    // Every byte of the re-encoded crack texture is 255, which means it is the
                    // all-white texture. Both crack slots share that one object.
                    Assert.All(ImageResult.FromMemory(((Texture2D)crack0).EncodeToPNG()).Data, b => Assert.Equal(255, b));
                    Assert.Same(crack0, material.GetTexture("_Crack1_dispTexture"));
                    // The textures loaded for the scene before are destroyed.
                    Assert.All(lastScene, tex => Assert.True(tex == null));
                }
            }
        }

        // Expected order: each scene without cracks first, then with cracks, for scenes 0 and 1.
        Assert.Equal(new[] { "noCracks/noCracks0.png", "withCracks/cracks0.png", "noCracks/noCracks1.png", "withCracks/cracks1.png" },
            shots.Select(shot => Path.GetRelativePath(dir + "/output", shot)));
        Assert.NotEqual(0, material.GetVector("_Wall_Disp_offset_scale").x);
    }

    [Fact]
    public void GoesOnWithNullTexturesWhenTheFoldersAreMissing() {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var material = Play(dir);

        for (int frame = 0; frame < 50; frame++) { Engine.Step(); }

        // With no textures at all, both scenes are still expected to be captured within 50 frames.
        Assert.True(File.Exists(dir + "/output/withCracks/cracks1.png"));
        Assert.Null(material.GetTexture("_MainTex"));
        Assert.Null(material.GetTexture("_Crack0_dispTexture"));
    }

    [Fact]
    public void CaptureWritesOnlyTheLastPathOfAFrame_AndKeepsTheFirstInstance() {
        var dir = Directory.CreateTempSubdirectory().FullName;
        Play(dir);
        // The first Step runs Start on every component before any shot is asked for.
        Engine.Step();
        var capturer = ScreenCapturer.instance;

        capturer.TakeHiResShot("first.png");
        capturer.TakeHiResShot("later.png");
        Engine.Step();
        var second = new GameObject("Second").AddComponent<ScreenCapturer>();

        // Both requests fall in one frame, and only the later one is written on the next Step.
        Assert.False(File.Exists(dir + "/first.png"));
        Assert.Equal(8, Generator.LoadPNG(dir + "/later.png", false).width);
        Assert.Same(capturer, ScreenCapturer.instance);
        // AddComponent runs Awake at once, so the duplicate is already destroyed here, without
        // another Step.
        Assert.True(second == null);
    }

    private static Material Play(string dataPath) {
        Engine.Reset();
        // The path is set before BuildScene because AddComponent calls Awake during scene
        // building.
        Application.dataPath = dataPath;
        var material = Program.BuildScene();
        // ScreenCapturer.instance is already set after BuildScene, so the size takes effect before
        // the first frame.
        ScreenCapturer.instance.resWidth = 8;
        ScreenCapturer.instance.resHeight = 6;
        return material;
    }

    private static void WritePng(string path, int width, int height) {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // A new texture's bytes are all zero, so the file is fully transparent black; only its
        // size matters to the tests.
        File.WriteAllBytes(path, new Texture2D(width, height, TextureFormat.RGBA32, false).EncodeToPNG());
    }
}
