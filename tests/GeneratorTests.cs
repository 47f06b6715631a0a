/*
 * Runs the two scripts as the start joins them. Engine state is static, as in Unity, so the tests
 * run one at a time.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GeneratorTests {

    [Fact]
    public void LoadPNG_GivesTheImageSize_OrNullForAMissingFile() {
        var dir = Directory.CreateTempSubdirectory().FullName;
        WritePng(dir + "/wall.png", 3, 2);

        var tex = Generator.LoadPNG(dir + "/wall.png", isNormalmap: false);

        Assert.Equal((3, 2), (tex.width, tex.height));
        Assert.Null(Generator.LoadPNG(dir + "/missing.png", false));
    }

    private static void WritePng(string path, int width, int height) {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, new Texture2D(width, height, TextureFormat.RGBA32, false).EncodeToPNG());
    }
}
