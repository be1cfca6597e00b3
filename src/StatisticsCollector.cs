using System;
using System.Xml.Linq;

/// <summary>
/// Keeps the time of the first run and the number of plays in the stored statistics file.
/// </summary>
public static class StatisticsCollector {
    private const string StatisticsPath = "/StoredData/Statistics.xml";

    /// <summary>
    /// Only the first call ever stores a time; later calls leave it as it is.
    /// </summary>
    public static void SetFirstRunTime() {
        XDocument doc = loadStatistics();
        if (doc.Root.Element("first_run_time") == null) {
            doc.Root.Add(new XElement("first_run_time", Utils.getFormattedTimeFromDateTime(DateTime.Now)));
            Utils.saveXML(StatisticsPath, doc, true);
        }
    }

    public static void IncreasePlayCount() {
        XDocument doc = loadStatistics();
        XElement count = doc.Root.Element("play_count");
        if (count == null) {
            count = new XElement("play_count", 0);
            doc.Root.Add(count);
        }
        count.Value = (Utils.SafeParseInt(count.Value, 0) + 1).ToString();
        Utils.saveXML(StatisticsPath, doc, true);
    }

    private static XDocument loadStatistics() {
        XDocument doc = Utils.loadXML(StatisticsPath);
        if (doc.Root == null) {
            doc.Add(new XElement("statistics"));
        }
        return doc;
    }
}
