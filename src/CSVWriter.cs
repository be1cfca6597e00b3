/*
 * Collects named values stamped with Time.time in memory. When the component is destroyed or the
 * application quits, it writes one CSV file per name, each with a time,value header, under the
 * persistent data path. Each file name holds the value name and the current date and time to the
 * second.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;
using System.Globalization;

/// <summary>
/// Writes simple values with timestamps to a csv file on destroy or application quit.
/// </summary>
public class CSVWriter : MonoBehaviour {

    List<object> values;

    /// <summary>
    /// Maps each value name to its samples in the order they were added; a name gets its own list
    /// on first use.
    /// </summary>
    private Dictionary<string, List<CSVValue>> valueDict = new Dictionary<string, List<CSVValue>>();

    void Start()
    {
        values = new List<object>();
    }

    // Update is called once per frame
    void Update()
    {
    
    }

    public void AddValue(string name, object value)
    {
        if (!valueDict.ContainsKey(name))
        {
            valueDict.Add(name,new List<CSVValue>());
            Debug.Log("CSV writer added new value type: " + name);
        }

        // The timestamp is game time in seconds since start, not wall-clock time.
        valueDict[name].Add(new CSVValue(Time.time, value));
    }

    void OnApplicationQuit()
    {
        save();
    }

    void OnDestroy()
    {
        save();
    }

    void save()
    {
        Debug.Log("save CSV");
        foreach(var key in valueDict.Keys)
        {
            string filepath = Application.persistentDataPath + "/CSVWriter/" + key + "_" + System.DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss") + ".csv";
            Debug.Log("Saving " + key + " to " + filepath);

            // Creates the CSVWriter folder when needed; CreateDirectory does nothing if the folder
            // already exists.
            if (!File.Exists(filepath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filepath));
            }

            using (StreamWriter sw = new StreamWriter(filepath))
            {
                sw.Write("time,value" + Environment.NewLine);
                foreach (CSVValue cv in valueDict[key])
                {
                    sw.Write(cv.ToString() + Environment.NewLine);
                }
            }
        }
    }

    /// <summary>
    /// One sample; its ToString gives a single CSV row of time and value.
    /// </summary>
    public class CSVValue
    {
        private float time;
        private object value;

        public CSVValue(float time, object value)
        {
            this.time = time;
            this.value = value;
        }

        public string ToString()
        {
            // Numbers are written with a decimal point whatever the locale, so no decimal comma
            // clashes with the column separator.
            string s = this.time.ToString(CultureInfo.InvariantCulture) + "," + Convert.ToString(this.value, CultureInfo.InvariantCulture);
            return s;
        }
    }
}
