/*
 * Checks that an image loaded through Cloud.CargaImagen is written under the persistent data path
 * to a file named by the 32-character MD5 hash of its URL. It also checks that a second load of
 * the same URL still fills a new Image after the server is disposed, with the server log holding a
 * single request for it.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ImageCacheTests : ServerTest
{
    [Fact]
    public void SecondLoadOfAnImageComesFromTheDiskCache()
    {
        var cloud = new GameObject("Loading").AddComponent<Cloud>();
        string url = server.Url + "/images/default.png";
        var first = new GameObject("first").AddComponent<Image>();
        cloud.CargaImagen(first, url);
        Assert.True(Engine.RunUntil(() => first.sprite != null));

        string cached = Application.persistentDataPath + "/SolnetroImages/" + Assets.Scripts.EncryptMD5.GetMd5Hash(MD5.Create(), url);
        Assert.True(File.Exists(cached));
        Assert.Equal(32, Path.GetFileName(cached).Length);
        // With the server disposed, a sprite on the second Image can only come from the cached
        // file.
        server.Dispose();

        var second = new GameObject("second").AddComponent<Image>();
        cloud.CargaImagen(second, url);
        Assert.True(Engine.RunUntil(() => second.sprite != null, 2));
        Assert.Equal(128, second.sprite.texture.width);
        Assert.Equal(1, server.Log.Count(l => l.Contains("/images/default.png")));
    }
}
