/*
 * Starts the Steamworks API when the component wakes and quits the application if Steam asks for a
 * relaunch or initialisation fails. Each frame it pumps Steam callbacks and adds real elapsed time
 * to a playtime total kept in PlayerPrefs, and it shuts the API down when destroyed. A static
 * helper turns a Steam image handle into a Unity texture, flipping the rows on the way.
 */
using UnityEngine;
using Steamworks;
using System.Text;

public class Steam : MonoBehaviour
{
    public static readonly AppId_t APP_ID = new AppId_t(341710);

    const string TotalPlaytimeKey = "steam/totalPlaytime";

    public static float TotalPlaytimeSeconds
    {
        // PlayerPrefs returns 0 for a missing key, so the total starts at zero on a fresh install.
        get => PlayerPrefs.GetFloat(TotalPlaytimeKey);
        set => PlayerPrefs.SetFloat(TotalPlaytimeKey, value);
    }

    public static Texture2D ConvertImageToTexture2D(int image)
    {
        uint width = 0;
        uint height = 0;

        // The size lookup fails for a handle Steam does not know, and the method then returns
        // null.
        if (!SteamUtils.GetImageSize(image, out width, out height))
        {
            return null;
        }

        int w = (int)width;
        int h = (int)height;

        // Four bytes per pixel, one each for R, G, B and A, so a 32 by 32 image needs 4096 bytes.
        var size = w * h * 4;
        var rgba = new byte[w * h * 4];
        if (!SteamUtils.GetImageRGBA(image, rgba, size))
        {
            return null;
        }

        var pixels = new Color32[w * h];

        // Pixels need to be vertically inversed
        var ptr = -1;
        // ptr starts at -1 because each read pre-increments it. Source rows arrive top row first,
        // but they are written starting at row h - 1, the top in Unity's bottom-up order. With h =
        // 2 and w = 2, bytes 0 to 7 fill row 1 and bytes 8 to 15 fill row 0.
        for (int u = h - 1; u >= 0; --u)
        {
            for (int v = 0; v < w; ++v)
            {
                var r = rgba[++ptr];
                var g = rgba[++ptr];
                var b = rgba[++ptr];
                var a = rgba[++ptr];
                pixels[(u * w) + v] = new Color32(r, g, b, a);
            }
        }

        Texture2D texture = new Texture2D(w, h, TextureFormat.RGBA32, false, false);
        texture.SetPixels32(pixels);
        // No mipmaps are rebuilt, and the second argument drops the CPU-side copy, so the pixels
        // can no longer be read back from the texture.
        texture.Apply(false, true);
        return texture;
    }

    static void WarningMessageHook(int severity, StringBuilder text)
    {
        // Severity 0 logs as info, 1 as a warning, and anything higher as an error that includes
        // the number.
        if (severity == 0) Debug.Log(text);
        else if (severity == 1) Debug.LogWarning(text);
        else Debug.LogErrorFormat("Severity {0}: {1}", severity, text);
    }

    void Awake()
    {
        // Keeping the object across scene loads means Shutdown in OnDestroy runs only when the
        // object is actually destroyed.
        DontDestroyOnLoad(gameObject);

        // A true result means Steam will relaunch the game itself, so this copy quits.
        if (SteamAPI.RestartAppIfNecessary(APP_ID))
        {
            Application.Quit();
            return;
        }
        if (!SteamAPI.Init())
        {
            Application.Quit();
            return;
        }

        SteamClient.SetWarningMessageHook(WarningMessageHook);
    }

    void OnDestroy()
    {
        SteamAPI.Shutdown();
    }

    void Update()
    {
        SteamAPI.RunCallbacks();
        // Unscaled time keeps counting while the game is paused or the time scale is changed.
        TotalPlaytimeSeconds += Time.unscaledDeltaTime;
    }
}
