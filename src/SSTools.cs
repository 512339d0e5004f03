/*
 * Static helpers used across the game: vector and transform math for aiming and orientation,
 * hierarchy searches, readers that turn loosely typed IDictionary values into int, long, float,
 * bool or string, text formatting of durations, password-based string encryption with hashing and
 * Base64 helpers, and delegate types for callbacks. The dictionary readers share one pattern: a
 * null dictionary or a missing key gives a zero, false or empty default, and known numeric types
 * are converted before a string parse is tried. Encrypt and Decrypt must be given the same
 * password and salt, since each derives its AES key and IV from them in the same order. Seconds
 * counts whole seconds from the _secsstart instant.
 */
using UnityEngine;
using System;
using System.Security;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;


public class SSTools
{
    /// <summary>
    /// Reference instant for Seconds(), which measures elapsed time from it against the UTC clock.
    /// </summary>
    private static DateTime _secsstart = new DateTime(2018, 1, 1);

    public readonly static Color orange = new Color(1.0f, 0.55f, 0.0f);

    public readonly static Color darkgreen = new Color(0.0f, 0.67f, 0.0f);

    public readonly static Color reflectiongrey = new Color(0.58f, 0.58f, 0.6f);

    /// <summary>
    /// The shader is assigned first, then CopyPropertiesFromMaterial copies the source's property
    /// values onto the destination; both materials must be non-null.
    /// </summary>
    static public void CopyMaterial(Material destination, Material source)
    {
        destination.shader = source.shader;
        destination.CopyPropertiesFromMaterial(source);
    }

    /// <summary>
    /// Uppercase hexadecimal digits indexed by a 4-bit value from 0 to 15, used by GetHexString.
    /// </summary>
    static char[] gHexMap =
    {
        '0', '1', '2', '3', '4', '5', '6', '7',
        '8', '9', 'A', 'B', 'C', 'D', 'E', 'F',
    };

    /// <summary>
    /// Emits two uppercase hex digits per byte, high nibble first, so the result is twice the array
    /// length; for example the bytes 0x0A, 0xFF give "0AFF", and an empty array gives an empty
    /// string.
    /// </summary>
    static public string GetHexString(byte[] buf)
    {
        StringBuilder buffer = new StringBuilder(buf.Length * 2);

        for (int t = 0; t < buf.Length; t++)
        {
            buffer.Append(gHexMap[(buf[t] >> 4) & 0xF]);
            buffer.Append(gHexMap[(buf[t]) & 0xF]);
        }

        return buffer.ToString();
    }

    /// <summary>
    /// Returns the launch velocity that makes a projectile fired from origin at the given elevation
    /// angle in degrees land on target under Physics.gravity, ignoring drag.
    /// </summary>
    public static Vector3 GetProjectileSpeed(Vector3 target, Vector3 origin, float angle)
    {
        var toTarget = target - origin;
        var targetY = toTarget.y;
        toTarget.y = 0f;
        var groundDist = toTarget.magnitude;

        var a = angle * Mathf.Deg2Rad;
        var tana = Mathf.Tan(a);

        // toTarget now points horizontally toward the target, tilted up by the angle, and its
        // normalized form is the launch direction.
        toTarget.y = groundDist * tana;
        // If the line at the launch angle rises less than the target's height over the ground
        // distance, no speed reaches it, and a velocity of magnitude 2 along the launch direction
        // is returned instead.
        if (toTarget.y < targetY)
        {
            return 2f * toTarget.normalized;
        }

        // Ballistic formula v^2 = g d^2 (1 + tan^2 a) / (2 (d tan a - h)), with d the ground
        // distance and h the height difference; for example d = 10, h = 0, a = 45 degrees and g =
        // 9.81 give v^2 = 9.81 * 100 * 2 / 20 = 98.1, so v is about 9.9.
        var speed = Mathf.Sqrt(Physics.gravity.magnitude * Mathf.Pow(groundDist, 2f) * (tana * tana + 1f) / (2f * (groundDist * tana - targetY)));
        return speed * toTarget.normalized;
    }


    /// <summary>
    /// Signed elevation in degrees of target as seen from origin: the angle between the offset and
    /// its horizontal projection, negated when the target is lower. An offset of (0, 1, 1) gives
    /// 45, (0, -1, 1) gives -45, and identical points give 0.
    /// </summary>
    public static float ElevationAngle(Vector3 target, Vector3 origin)
    {
        Vector3 diff = target - origin;
        Vector3 diffZero = new Vector3(diff.x, 0.0f, diff.z);
        float angle = Vector3.Angle(diff, diffZero);
        if (angle > 90.0f)
        {
            angle -= 90.0f;
        }
        else if (angle < -90.0f)
        {
            angle -= 90.0f;
        }

        if (diff.y < 0.0f)
        {
            angle = -angle;
        }

        return angle;
    }

    /// <summary>
    /// Sets or clears collision ignoring between col and the collider on go and, when recursive, on
    /// every descendant, depth first; only the first Collider GetComponent finds per object is
    /// affected, and disabled ones are skipped.
    /// </summary>
    public static void IgnoreCollision(GameObject go, Collider col, bool ignore = true, bool recursive = true)
    {
        var gocol = go.GetComponent<Collider>();
        if (gocol != null && gocol.enabled)
        {
            Physics.IgnoreCollision(gocol, col, ignore);
        }

        if (recursive)
        {
            var tf = go.transform;

            for (int i = 0; i < tf.childCount; i++)
            {
                IgnoreCollision(tf.GetChild(i).gameObject, col, ignore, recursive);
            }
        }
    }

    /// <summary>
    /// Depth-first search for the first descendant with the given name: each child is compared
    /// before its own children are searched, parent itself is never compared, and null means no
    /// match. With recursion false only direct children are checked.
    /// </summary>
    public static Transform FindChildTransform(string name, Transform parent, bool recursion = true)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }

            if (recursion && child.childCount > 0)
            {
                var t = FindChildTransform(name, child, true);
                if (t != null) 
                {
                    return t;
                }
            }
        }

        return null;
    }

    // Quadratic Bezier Equation
    public static Vector3 GetQuadradicBezierArc(Vector3 p0, Vector3 p1, Vector3 c, float t)
    { // B(t) = (1 - t)^2P_0 + 2t(1 - t)P_1 + t^2P_2, 0 <= t <=1

        // In the formula above c plays the role of P_1 and p1 that of P_2, so t = 0 yields p0, t =
        // 1 yields p1 and t = 0.5 yields 0.25 p0 + 0.5 c + 0.25 p1; t is not clamped.
        return Mathf.Pow(1.0f - t, 2) * p0 + 2.0f * t * (1.0f - t) * c + Mathf.Pow(t, 2) * p1;

    }

    public static Transform GetRootTransform(Transform tf)
    {
        while (tf.parent != null)
        {
            tf = tf.parent;
        }

        return tf;
    }

    /// <summary>
    /// Accepts long, int, float, double or an integer string; a null dictionary, a missing key, any
    /// other type or an unparsable string all give 0.
    /// </summary>
    public static int GetDictInt(string key, IDictionary dict)
    {
        if (dict == null)
        {
            return 0;
        }

        if (dict.Contains(key))
        {
            var val = dict[key];

            if (val is long)
            {
                return (int)((long)val);
            }

            if (val is int)
            {
                return (int)val;
            }

            if (val is float)
            {
                // Floats and doubles are rounded to the nearest int, and Mathf.RoundToInt sends
                // halves to the even neighbour, so 2.5 gives 2 and 3.5 gives 4.
                return Mathf.RoundToInt((float)val);
            }

            if (val is double)
            {
                return Mathf.RoundToInt((float)((double)val));
            }

            int res;
            // val as string is null for every non-string value, and int.TryParse fails on null, so
            // such values end up as 0.
            if (int.TryParse(val as string, out res))
            {
                return res;
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Same lookup rules as GetDictInt but widened to long; only long, int and numeric strings are
    /// converted, so a float or double value falls through to the string parse and gives 0.
    /// </summary>
    public static long GetDictLong(string key, IDictionary dict)
    {
        if (dict == null)
        {
            return 0;
        }

        if (dict.Contains(key))
        {
            var val = dict[key];

            if (val is long)
            {
                return (long)val;
            }

            if (val is int)
            {
                return (long)((int)val);
            }

            long res;
            if (long.TryParse(val as string, out res))
            {
                return res;
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }

    public static float GetDictFloat(string key, IDictionary dict)
    {
        if (dict == null)
        {
            return 0.0f;
        }

        if (dict.Contains(key))
        {
            var val = dict[key];

            return GetFloat(val);
        }
        else
        {
            return 0.0f;
        }
    }

    /// <summary>
    /// Returns the value only when it is a string: a present key holding another type or null
    /// yields null, while a null dictionary or missing key yields string.Empty.
    /// </summary>
    public static string GetDictString(string key, IDictionary dict)
    {
        if (dict == null)
        {
            return string.Empty;
        }

        if (dict.Contains(key))
        {
            string val = dict[key] as string;
            return val;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Double, float, long and int are cast, strings are parsed by float.TryParse with the current
    /// culture, and anything else, including null, gives 0; large long values lose precision in the
    /// conversion.
    /// </summary>
    public static float GetFloat(object val)
    {
        if (val is double)
        {
            return (float)((double)val);
        }

        if (val is float)
        {
            return (float)val;
        }

        if (val is long)
        {
            return (long)val;
        }

        if (val is int)
        {
            return (int)val;
        }

        float res;
        if (float.TryParse(val as string, out res))
        {
            return res;
        } else {
            return 0.0f;
        }
    }


    /// <summary>
    /// Nonzero int or long counts as true, and strings parse only as "true" or "false" in any case;
    /// "1", other types, a missing key and a null dictionary all give false.
    /// </summary>
    public static bool GetDictBool(string key, IDictionary dict)
    {
        if (dict == null)
        {
            return false;
        }

        if (dict.Contains(key))
        {
            var val = dict[key];

            if (val is bool)
            {
                return (bool)val;
            }

            if (val is int)
            {
                return ((int)val) != 0;
            }

            if (val is long)
            {
                return ((long)val) != 0;
            }

            bool res;
            if (bool.TryParse(val as string, out res))
            {
                return res;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Splits a second count into days, hours, minutes and seconds and joins the nonzero parts with
    /// singular or plural units: 90061 gives "1 day 1 hour 1 minute 1 second", 3600 gives "1 hour",
    /// and zero or a negative count gives an empty string.
    /// </summary>
    public static string FormatTime(int secs)
    {
        long s = secs;
        long days = s / (60 * 60 * 24);
        s -= days * 60 * 60 * 24;
        long hours = s / (60 * 60);
        s -= hours * 60 * 60;
        long mins = s / 60;
        s -= mins * 60;
        int secs2 = (int)s;

        string str = string.Empty;

        if (days > 0)
        {
            str += days;
            if (days == 1)
            {
                str += " day";
            }
            else
            {
                str += " days";
            }
        }

        if (hours > 0)
        {
            // The separator is added only after an earlier part, so the text never starts with a
            // space.
            if (str.Length > 0)
            {
                str += " ";
            }

            str += hours;
            if (hours == 1)
            {
                str += " hour";
            }
            else
            {
                str += " hours";
            }
        }

        if (mins > 0)
        {
            if (str.Length > 0)
            {
                str += " ";
            }

            str += mins;
            if (mins == 1)
            {
                str += " minute";
            }
            else
            {
                str += " minutes";
            }
        }

        if (secs2 > 0)
        {
            if (str.Length > 0)
            {
                str += " ";
            }

            str += secs2;
            if (secs2 == 1)
            {
                str += " second";
            }
            else
            {
                str += " seconds";
            }
        }

        return str;
    }


    /// <summary>
    /// Whole minutes only, rounded down: 119 gives "1 minute", 600 gives "10 minutes", and anything
    /// under 60, including negative input, gives "&lt; 1 minute".
    /// </summary>
    public static string FormatMinutes(int secs)
    {
        long s = secs;
        long mins = s / 60;

        string str = string.Empty;


        if (mins > 0)
        {
            str += mins;
            if (mins == 1)
            {
                str += " minute";
            }
            else
            {
                str += " minutes";
            }
        }
        else 
        {
            str = "< 1 minute";
        }

        return str;
    }

    /// <summary>
    /// Encrypts the UTF-8 bytes of input and returns them as Base64; any exception is logged and
    /// null is returned instead of thrown.
    /// </summary>
    public static string Encrypt(string input, string password, byte[] salt)
    {
        try
        {
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(input), password, salt));
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return null;
        }
    }

    /// <summary>
    /// Key bytes are drawn from Rfc2898DeriveBytes first and IV bytes second; Decrypt repeats this
    /// exact order, which is what lets it rebuild the same key and IV. With AesManaged's default
    /// sizes that is 32 key bytes, then 16 IV bytes.
    /// </summary>
    private static byte[] Encrypt(byte[] input, string password, byte[] salt)
    {
        var pdb = new Rfc2898DeriveBytes(password, salt);
        var ms = new MemoryStream();
        var aes = new AesManaged();
        aes.Key = pdb.GetBytes(aes.KeySize / 8);
        aes.IV = pdb.GetBytes(aes.BlockSize / 8);

        var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write);
        cs.Write(input, 0, input.Length);
        // Closing the CryptoStream writes the final padded block into the MemoryStream, so ToArray
        // has to come after it.
        cs.Close();
        return ms.ToArray();
    }

    /// <summary>
    /// Reverses Encrypt by Base64 decoding, AES decrypting and UTF-8 decoding; exceptions such as
    /// invalid Base64 or a padding error are logged and give null.
    /// </summary>
    public static string Decrypt(string input, string password, byte[] salt)
    {
        try
        {
            var val = Decrypt(Convert.FromBase64String(input), password, salt);
            return Encoding.UTF8.GetString(val, 0, val.Length);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return null;
        }
    }

    private static byte[] Decrypt(byte[] input, string password, byte[] salt)
    {
        var pdb = new Rfc2898DeriveBytes(password, salt);
        var ms = new MemoryStream();
        var aes = new AesManaged();
        aes.Key = pdb.GetBytes(aes.KeySize / 8);
        aes.IV = pdb.GetBytes(aes.BlockSize / 8);

        var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write);
        cs.Write(input, 0, input.Length);
        cs.Close();
        return ms.ToArray();
    }

    /// <summary>
    /// Returns the 16-byte MD5 hash of the UTF-8 bytes of data.
    /// </summary>
    public static byte[] GetMD5(string data)
    {
        var md5 = new MD5CryptoServiceProvider();
        return md5.ComputeHash(Encoding.UTF8.GetBytes(data));
    }

    public static string GetBase64(byte[] data)
    {
        return Convert.ToBase64String(data);
    }

    /// <summary>
    /// Standard Base64 with each '/' replaced by '~'; '+' and '=' stay, and GetBytes does not undo
    /// the replacement.
    /// </summary>
    public static string GetBase64dux(byte[] data)
    {
        string str = Convert.ToBase64String(data);
        return str.Replace('/', '~');
    }

    public static byte[] GetBytes(string base64string)
    {
        return Convert.FromBase64String(base64string);
    }

    /// <summary>
    /// The source's volume is set to the local player's sound effect volume before playing, and it
    /// stays at that level for later sounds on the same source.
    /// </summary>
    public static void PlayOneShot(AudioSource audio, AudioClip clip)
    {
        audio.volume = LocalPlayer.Instance().SoundFxVolume;
        audio.PlayOneShot(clip);
    }

    /// <summary>
    /// The look point is moved to transf's own height, so the rotation is a turn around the
    /// vertical axis only.
    /// </summary>
    public static void LookAtTarget(Transform transf, Transform target)
    {
        Vector3 newtarget = target.position;
        newtarget.y = transf.position.y;
        transf.LookAt(newtarget);
    }

    public static object GetDeviceDescription()
    {
        return SystemInfo.deviceModel + ", " + SystemInfo.graphicsDeviceName;
    }

    /// <summary>
    /// True when parent is tf itself or any of its ancestors; a null tf gives false.
    /// </summary>
    public static bool IsParentTransform(Transform tf,Transform parent)
    {
        while (tf != null)
        {
            if (tf == parent)
            {
                return true;
            }

            tf = tf.parent;
        }

        return false;
    }

    /// <summary>
    /// Circular 32-bit rotation: bits shifted out on one side come back in on the other, so
    /// RotateLeft(0x80000001, 1) is 0x00000003. C# masks shift counts to 0..31, so a count of 0
    /// returns value unchanged.
    /// </summary>
    public static uint RotateLeft(uint value, int count)
    {
        return (value << count) | (value >> (32 - count));
    }

    public static uint RotateRight(uint value, int count)
    {
        return (value >> count) | (value << (32 - count));
    }

    /// <summary>
    /// Counts the entries before the first null, so {a, b, null, c} gives 2; with no nulls it is
    /// the full length.
    /// </summary>
    public static int GetArrayLength(object[] ar){
        int i;
        for (i = 0; i < ar.Length; i++){
            if (ar[i] == null){
                return i;
            }
        }
        
        return ar.Length;
    }

    /**
     * This method returns the squared distance between two points.
     *
     * @param x0 x-coord of point 0.
     * @param y0 y-coord of point 0.
     * @param x1 x-coord of point 1.
     * @param y1 y-coord of point 1.
     * @return squared distance between the points
     */
    public static float cDistanceSq(float x0, float y0, float x1, float y1)
    {
        var difx = Mathf.Abs(x0 - x1);
        var dify = Mathf.Abs(y0 - y1);
        return (difx * difx) + (dify * dify);
    }

    /**
     * This convenience method returns a converted float representation of a given
     * number.
     *
     * This avoids too much casting clutter in the code.
     * 
     * @param x to be converted.
     * @return converted number.
     */
    public static float ToFloat(object x)
    {
        return (float)Convert.ToDouble(x);
    }

    /// <summary>
    /// Starts from a zero-size box at the object's position and grows it over every BoxCollider on
    /// go and its active children, so that position is always inside the result; other collider
    /// types are ignored.
    /// </summary>
    public static Bounds CalculateBounds(GameObject go)
    {
        Bounds b = new Bounds(go.transform.position, Vector3.zero);

        //iterate through all BoxColliders
        BoxCollider[] colliders = go.GetComponentsInChildren<BoxCollider>();

        foreach (var bc in colliders)
            b.Encapsulate(bc.bounds);

        return b;
    }


    /// <summary>
    /// Callback
    /// </summary>
    public delegate void Callback();

    /// <summary>
    /// Convert.ToInt32 rounds the fractional total to the nearest integer, and a clock set before
    /// _secsstart is clamped to 0.
    /// </summary>
    public static int Seconds()
    {
        var secs2 = Convert.ToInt32((DateTime.UtcNow - _secsstart).TotalSeconds);

        if (secs2 < 0)
        {
            secs2 = 0;
        }

        return secs2;
    }


    /// <summary>
    /// Callback with one argument
    /// </summary>
    public delegate void CallbackArg(object arg);

    /// <summary>
    /// Callback with one argument returning bool
    /// </summary>
    public delegate bool IsCallbackArg(object arg);

    /// <summary>
    /// Signed angle in degrees from vec1 to vec2 in the horizontal plane, positive when vec2 lies
    /// on the side of Cross(up, vec1), which for vec1 forward is the right. Forward to right gives
    /// 90 and forward to left gives -90; a vec2 straight behind gives -180 because the dot product
    /// is 0.
    /// </summary>
    public static float SidedAngle(Vector3 vec1, Vector3 vec2)
    {
        vec1.y = 0; //Ignore vertical components
        var perpendicular = Vector3.Cross(Vector3.up, vec1);

        vec2.y = 0;
        var angle1 = Vector3.Angle(vec2, vec1);
        var side = Vector3.Dot(vec2, perpendicular) > 0 ? 1f : -1f;
        var angle = side * angle1;
        
        return angle;
    }

}
