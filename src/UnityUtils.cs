/*
 * Stateless static helpers: quality-level checks against QualitySettings, hidden runtime
 * materials, a broadcast to every root object, Rect arithmetic, Base64 and hex conversions, and a
 * clamped move step.
 */
using UnityEngine;


public class UnityUtils {

    /// <summary>
    /// Finds the name's index in the quality list and returns true when the current level is at or
    /// above it. With names [Low, Medium, High] and Medium current, "Low" gives 0 &lt;= 1, which is
    /// true. A missing name logs an error and leaves -1, which also returns true.
    /// </summary>
    public static bool checkQualityLevelMoreOrEqual(string levelName) {

        int i = System.Array.IndexOf(QualitySettings.names, levelName);

        if (i == -1)
        {
            Debug.LogError("Quality level doesn't exist!");
        }

        int currentQuality = QualitySettings.GetQualityLevel();


        return i <= currentQuality;
    }

    /// <summary>
    /// Mirror of the check above; a missing name gives -1 &gt;= current, which is false.
    /// </summary>
    public static bool checkQualityLevelLessOrEqual(string levelName)
    {

        int i = System.Array.IndexOf(QualitySettings.names, levelName);

        if (i == -1)
        {
            Debug.LogError("Quality level doesn't exist!");
        }

        int currentQuality = QualitySettings.GetQualityLevel();


        return i >= currentQuality;
    }


    /// <summary>
    /// HideAndDontSave also keeps the material out of the hierarchy and out of
    /// Resources.UnloadUnusedAssets, so the caller owns it and must Destroy it.
    /// </summary>
    public static Material createMaterial(Shader shader) {
        Material material = new Material(shader);
        material.hideFlags = HideFlags.HideAndDontSave; // Make sure it isn't won't be saved as an asset
        return material;
    }

    /// <summary>
    /// Only root objects are messaged, and BroadcastMessage walks each root's children itself, so
    /// children are not reached twice. DontRequireReceiver skips objects without the method.
    /// </summary>
    public static void BroadcastAll(string methodName, object message)
    {
        GameObject[] objs = (GameObject[])Object.FindObjectsOfType(typeof(GameObject));

        foreach (GameObject obj in objs)
        {
            if ((bool)obj && obj.transform.parent == null)
            {
                obj.BroadcastMessage(methodName, message, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    // Constructs a Rect from lerping each component of a and b using the interpolation value of ratio
    public static Rect LerpRect(Rect a, Rect b, float ratio)
    {
        return new Rect(
            Mathf.Lerp(a.x, b.x, ratio),
            Mathf.Lerp(a.y, b.y, ratio),
            Mathf.Lerp(a.width, b.width, ratio),
            Mathf.Lerp(a.height, b.height, ratio));
    }

    /// <summary>
    /// Scales about the rect's centre: (0, 0, 100, 50) at 0.5 becomes (25, 12.5, 50, 25).
    /// </summary>
    public static Rect scaleRect(Rect rect, float scale)
    {
        return new Rect(rect.x + rect.width * (1.0f - scale) * 0.5f,
                        rect.y + rect.height * (1.0f - scale) * 0.5f,
                        rect.width * scale,
                        rect.height * scale);
    }

    public static Rect expandRect(Rect rect, float extentX, float extentY)
    {
        return new Rect(rect.x - extentX, rect.y - extentY, rect.width + extentX * 2, rect.height + extentY * 2);
    }

    public static Rect moveRect(Rect rect, float offsetX, float offsetY)
    {
        return new Rect(rect.x + offsetX, rect.y + offsetY, rect.width, rect.height);
    }

    public static Rect sizeRect(Rect rect, float offsetWidth, float offsetHeight)
    {
        return new Rect(rect.x, rect.y, rect.width + offsetWidth, rect.height + offsetHeight);
    }

    /// <summary>
    /// The corner goes through as a point, so translation applies, while the size uses
    /// MultiplyVector, which ignores translation. A mirroring matrix can give a negative width or
    /// height.
    /// </summary>
    public static Rect transformRect(Rect rect, Matrix4x4 transform)
    {
        return new Rect(transform.MultiplyPoint3x4(rect.min), transform.MultiplyVector(rect.size));
    }

    public static Vector3 vectorAbs(Vector3 vector3)
    {
        return new Vector3(Mathf.Abs(vector3.x), Mathf.Abs(vector3.y), Mathf.Abs(vector3.z));
    }

    public static string Base64Encode(string plainText)
    {
        var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        return System.Convert.ToBase64String(plainTextBytes);
    }

    public static string Base64Decode(string base64EncodedData)
    {
        var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
        return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
    }


    /// <summary>
    /// Standard Base64 with each '/' turned into '-'; '+' and '=' padding are kept. The decode
    /// reverses the swap, so the two must be used as a pair.
    /// </summary>
    public static string Base64SeumEncode(string plainText)
    {
        var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        return System.Convert.ToBase64String(plainTextBytes).Replace("/", "-");
    }

    public static string Base64SeumDecode(string base64EncodedData)
    {
        var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData.Replace("-", "/"));
        return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
    }


    /// <summary>
    /// Two uppercase hex digits per channel with alpha dropped: (255, 128, 0) gives "#FF8000"; the
    /// alpha variant below gives "#FF8000FF".
    /// </summary>
    public static string ColorToHex(Color32 color)
    {
        return "#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }

    public static string ColorAlphaToHex(Color32 color)
    {
        return "#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + color.a.ToString("X2");
    }

    /// <summary>
    /// Steps toward the sign of direction by desiredMove but never past its magnitude: direction −3
    /// with 1 gives −1, and direction 0.5 with 1 gives 0.5.
    /// </summary>
    public static float minMove(float direction, float desiredMove)
    {
        return Mathf.Sign(direction) * Mathf.Min(Mathf.Abs(direction), desiredMove);
    }

    // http://en.wikipedia.org/wiki/Hexadecimal#Notation
    // Convert a 32 bit 0-color to a regular color, use like: hexToColor32(0xffffffff)
    public static Color32 hexToColor32(uint hexColor)
    {
        // Bytes are read high to low as RRGGBBAA: 0xFF8000FF gives r 255, g 128, b 0 and a 255.
        byte r = (byte)((hexColor >> 24) & 0xff);
        byte g = (byte)((hexColor >> 16) & 0xff);
        byte b = (byte)((hexColor >> 8) & 0xff);
        byte a = (byte)((hexColor) & 0xff);
        Color32 c = new Color32(r, g, b, a);
        return c;
    }

}
