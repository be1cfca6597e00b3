/*
 * Shared static helpers for XML persistence under Application.persistentDataPath, vector and
 * mesh-vertex queries, time and number formatting, parsing, a text-mesh spawner and a platform
 * check. The file helpers build full paths by plain concatenation with persistentDataPath, so the
 * path argument should begin with a separator. The parsing helpers return a default instead of
 * throwing, and loadXML and saveXML log failures rather than raise them.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using System.Xml.Linq;
using System.Xml;

public static class Utils {
    public static float TouchMoveThreshold = 5;
    public static float TapMoveThreshold = 10;

    public static Encoding XMLEncoding = Encoding.GetEncoding("UTF-8");

    public static void SerializeToXML<T>(string path, T obj) {
        Debug.Log("Serializing " + typeof(T));

        // The folder is created only when the file is missing; CreateDirectory does nothing if the
        // folder already exists.
        if (!File.Exists(Application.persistentDataPath + path)) {
            Directory.CreateDirectory(Path.GetDirectoryName(Application.persistentDataPath + path));
        }

        XmlSerializer ser = new XmlSerializer(typeof(T));
        using (StreamWriter sw = new StreamWriter(Application.persistentDataPath + path, false, XMLEncoding)) {
            using (XmlTextWriter writer = new XmlTextWriter(sw)) {
                writer.Formatting = Formatting.Indented;
                ser.Serialize(writer, obj);
            }
        }
    }

    /// <summary>
    /// Returns default(T), which is null for reference types, when the file is missing. A malformed
    /// file throws, since nothing here catches it.
    /// </summary>
    public static T DeserializeFromXML<T>(string path) {
        Debug.Log("Deserializing " + typeof(T));

        XmlSerializer ser = new XmlSerializer(typeof(T));
        if (File.Exists(Application.persistentDataPath + path)) {
            using (FileStream stream = File.Open(Application.persistentDataPath + path, FileMode.Open)) {
                using (StreamReader streamReader = new StreamReader(stream, XMLEncoding)) {
                    using (XmlTextReader reader = new XmlTextReader(streamReader)) {
                        // A null resolver keeps the reader from fetching external DTDs or entities
                        // referenced by the file.
                        reader.XmlResolver = null;
                        return (T)ser.Deserialize(reader);
                    }
                }
            }
        }

        return default(T);
    }

    public static XDocument loadXML(string path) {
        // Starts as an empty document, which is returned unchanged when the file is missing or
        // reading or parsing fails, so callers get no elements rather than null.
        XDocument xml = new XDocument();

        try {
            if (File.Exists(Application.persistentDataPath + path)) {
                using (FileStream stream = File.Open(Application.persistentDataPath + path, FileMode.Open)) {
                    using (StreamReader reader = new StreamReader(stream)) {
                        string xmlString = reader.ReadToEnd();
                        xml = XDocument.Parse(xmlString);
                    }
                }
            }
        } catch (Exception e) {
            UnityEngine.Debug.LogException(e);
        }

        return xml;
    }

    /// <summary>
    /// Failures are logged, not thrown. The file always starts empty; with deleteOld true it is
    /// deleted first.
    /// </summary>
    public static void saveXML(string path, XDocument xmlDoc, bool deleteOld = false) {
        try {
            FileStream fileData = null;
            
            // Creating a folder that already exists is not an error, so this runs on every save.
            Directory.CreateDirectory(Application.persistentDataPath + Path.GetDirectoryName(path));
            
            if (File.Exists(Application.persistentDataPath + path) && !deleteOld) {
                fileData = File.Open(Application.persistentDataPath + path, FileMode.Truncate);
            } else {
                if (deleteOld) {
                    File.Delete(Application.persistentDataPath + path);
                }
                fileData = File.Create(Application.persistentDataPath + path);
            }

            using (StreamWriter streamWriter = new StreamWriter(fileData)) {
                streamWriter.WriteLine(xmlDoc.ToString());
            }
            
            fileData.Close();
        } catch (Exception e) {
            UnityEngine.Debug.LogException(e);
        }
    }

    public static bool ObjectIsInFront(Transform object1, Transform object2) {
        Vector3 relativeToPlayerPos = object2.position - object1.position;
        // A positive dot product with object1's forward means object2 lies in the half-space
        // ahead; exactly sideways or behind gives false.
        if (Vector3.Dot(relativeToPlayerPos, object1.forward) > 0.0f) {
            return true;
        }
        return false;
    }

    public static float GetAngleBetweenPoints(Vector3 point1, Vector3 point2, Vector3 point3) {
        Vector3 dir1 = point2 - point1;
        Vector3 dir2 = point2 - point3;
        // Both vectors end at point2, and reversing both leaves the angle unchanged, so this is
        // the angle at vertex point2, from 0 to 180 degrees; (1,0,0), (0,0,0), (0,0,1) gives 90.
        return Vector3.Angle(dir1, dir2);
    }

    public static Vector3 Get2DPosition(Vector3 pos) {
        pos.y = 0f;
        return pos;
    }

    public static string getFormattedTime(double time) {
        // Shows minutes, seconds and hundredths. Hours are dropped and hundredths are truncated,
        // so 75.5 seconds gives 01:15.50 and 3700 seconds gives 01:40.00.
        TimeSpan t = TimeSpan.FromSeconds(time);
        string s = string.Format("{0:D2}:{1:D2}.{2:D2}", t.Minutes, t.Seconds, t.Milliseconds / 10);
        return s;
    }

    public static string getFormattedTimeFromMs(int time) {
        TimeSpan t = TimeSpan.FromMilliseconds(time);
        string s = string.Format("{0:D2}:{1:D2}.{2:D2}", t.Minutes, t.Seconds, t.Milliseconds / 10);
        return s;
    }

    public static string getFormattedTimeFromDateTime(DateTime time) {
        return time.ToString("dd.MM.yyyy HH:mm:ss");
    }

    public static int SecondsToMs(float seconds) {
        float ms = seconds * 1000;
        // Rounding before flooring keeps 1.9999 s from becoming 1999 ms; it gives 2000, and 1.2344
        // s gives 1234.
        ms = Round(ms, 0);
        return Mathf.FloorToInt(ms);
    }

    public static float MsToSeconds(int ms) {
        float seconds = ms / 1000f;
        return Round(seconds, 3);
    }

    public static float Round(float value, int digits) {   
        // Scales by 10 to the power of digits, rounds to an integer and scales back: 3.14159 with
        // 2 digits becomes 314.159, then 314, then 3.14. Mathf.Round sends exact halves to the
        // even neighbour.
        float mult = Mathf.Pow(10.0f, (float)digits);
        return Mathf.Round(value * mult) / mult;
    }

    public static Transform CreateTextMeshAtPosition(GameObject parent, string text, Vector3 position, Color color, int size) {
        // Loads the prefab from Resources on every call; the prefab must carry a TextMesh
        // component for the lines below.
        GameObject go = (GameObject) GameObject.Instantiate(Resources.Load("Prefabs/SceneTextMesh"));
        go.transform.parent = parent.GetComponent<Transform>();
        go.transform.position = position;
        go.GetComponent<TextMesh>().color = color;
        go.GetComponent<TextMesh>().fontSize = size;
        go.GetComponent<TextMesh>().text = text;
        return go.transform;
    }

    public static int FindNearestVertexIndex(GameObject obj, Vector3 pos) {
        // The mesh needs at least one vertex, since index 0 is read before the loop. Vertex
        // positions are in the mesh's local space, so pos must be too.
        Vector3[] vertices = obj.GetComponent<MeshFilter>().mesh.vertices;
        int index = 0;
        float dist = Vector3.Distance(vertices[0], pos);
        for (int i = 1; i < vertices.Length; i++) {
            float newDist = Vector3.Distance(vertices[i], pos);
            // Strict less-than keeps the earliest vertex when distances tie.
            if (newDist < dist) {
                index = i;
                dist = newDist;
            }
        }
        return index;
    }

    public static int GetLastVertexIndex(GameObject obj) {
        Vector3[] vertices = obj.GetComponent<MeshFilter>().mesh.vertices;
        int index = vertices.Length - 1;
        return index;
    }

    public static Vector3 GetVertexPositionByIndex(GameObject obj, int index) {
        Vector3[] points = obj.GetComponent<MeshFilter>().mesh.vertices;
        // Any index past the end returns Vector3.zero instead of throwing.
        if (points.Length-1 >= index) {
            return points[index];
        } else {
            return Vector3.zero;
        }
    }

    public static DateTime ParseSQLDateTime(string time) {
        DateTime outTime;
        if (!DateTime.TryParseExact(time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out outTime)) {
            // A failed parse yields new DateTime(), equal to DateTime.MinValue.
            outTime = new DateTime();
        }

        return outTime;
    }

    public static bool IsPC() {
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.WindowsEditor) {
            return true;
        }
        return false;
    }

    public static int SafeParseInt(string input, int defaultValue = -1) {
        int output = defaultValue;
        // TryParse writes 0 on failure, so the default has to be restored here.
        if (!int.TryParse(input, out output)) {
            output = defaultValue;
        }
        return output;
    }

    public static float SafeParseFloat(string input, float defaultValue = -1.0f) {
        float output = defaultValue;
        // NumberStyles.Number with the invariant culture accepts signs, a '.' decimal point and
        // ',' group separators but no exponent. So '1,234.5' gives 1234.5, and '1e3' gives the
        // default.
        if (!float.TryParse(input, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out output)) {
            output = defaultValue;
        }
        return output;
    }

    public static String OrdinalSuffix(int number) {

        int ones = number % 10;
        // tens is the tens digit, and 11 to 19 in each hundred always take TH: 111 gives TH while
        // 121 gives ST.
        float tens = Mathf.Floor(number / 10f) % 10f;
        if (tens == 1) {
            return "TH";
        }
        switch (ones) {
            case 1:
                return "ST";
            case 2:
                return "ND";
            case 3:
                return "RD";
            default:
                return "TH";
        }
    }
}
