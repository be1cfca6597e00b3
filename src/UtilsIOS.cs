/*
 * Saves and loads settings, owned items and attached items as small hand-built XML documents
 * through Utils.saveXML and Utils.loadXML. Their paths are therefore relative to the persistent
 * data folder, and each of those saves deletes the old file first. Loaders pick elements by name
 * and ignore unknown ones. A missing or unreadable file yields an empty list or freshly
 * constructed settings, and numeric fields fall back to a default when they do not parse.
 * SerializeSettings instead writes through XmlSerializer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Linq;

public static class UtilsIOS
{

    public static void SaveSettings(string path, GameSettings obj)
    {
        XDocument xmlDoc = new XDocument();
        xmlDoc.Add(new XElement("settings"));
        XElement root = xmlDoc.Root;
        // The enum is stored as its integer, and XElement writes the bool and float values in XML
        // Schema form, which the loader's bool casts and invariant float parse read back.
        root.Add(new XElement("control_method", (int)obj.ControlMethod));
        root.Add(new XElement("control_method_set", obj.ControlMethodSet));
        root.Add(new XElement("player_online_name", obj.PlayerOnlineName));
        root.Add(new XElement("sound_muted", obj.SoundMuted));
        root.Add(new XElement("steer_sensitivity", obj.SteerSensitivity));

        Utils.saveXML(path, xmlDoc, true);
    }

    public static GameSettings LoadSettings(string path)
    {
        GameSettings loadedSettings = new GameSettings();

        IEnumerable<XElement> settings;
        XDocument xmlDoc = Utils.loadXML(path);

        // Visits every element below each settings element, nested ones included. A missing file
        // gives an empty document, so the result keeps a new GameSettings' defaults.
        settings = xmlDoc.Descendants("settings").Descendants();
        foreach (XElement element in settings)
        {
            if (element.Name == "control_method") {
                // An unparsable value falls back to 1, cast to the enum.
                loadedSettings.ControlMethod = (GameSettings.ControlMethods)Utils.SafeParseInt(element.Value, 1);
            } else if (element.Name == "control_method_set") {
                // The explicit bool cast accepts true, false, 1 or 0 and throws on anything else;
                // nothing here catches it.
                loadedSettings.ControlMethodSet = (bool)element;
            } else if (element.Name == "player_online_name") {
                loadedSettings.PlayerOnlineName = element.Value;
            } else if (element.Name == "sound_muted") {
                loadedSettings.SoundMuted = (bool)element;
            } else if (element.Name == "steer_sensitivity") {
                loadedSettings.SteerSensitivity = Utils.SafeParseFloat(element.Value, 1f);
            }
        }

        return loadedSettings;
    }

    public static void SerializeSettings(string path, GameSettings obj) {
        Debug.Log("Serializing GameSettings iOS");

        // Unlike the other methods here, path is used as given and is not appended to
        // Application.persistentDataPath.
        if (!File.Exists(path)) {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }

        XmlSerializer serializer = new XmlSerializer(typeof(GameSettings));
        Debug.Log("Serializer created");
        
        using (StreamWriter sw = new StreamWriter(path, false, Utils.XMLEncoding)) {
            using (System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(sw)) {
                writer.Formatting = System.Xml.Formatting.Indented;
                serializer.Serialize(writer, obj);
            }
        }
    }

    public static void SerializeOwnedItems(string path, List<OwnedItem> obj) {

        XDocument xmlDoc = new XDocument();
        xmlDoc.Add(new XElement("owned_items"));
        XElement root = xmlDoc.Root;

        foreach (OwnedItem oi in obj) {
            var ownedItem = 
                new XElement("owned_item");
                var itemId = new XElement("item_id");
                    // ItemId is written with ToString and read back as the raw string.
                    itemId.Value = oi.ItemId.ToString();
                    ownedItem.Add(itemId);
                
                var quantity = new XElement("quantity");
                quantity.Value = oi.Quantity.ToString();
                ownedItem.Add(quantity);

            root.Add(ownedItem); 
        }

        Utils.saveXML(path, xmlDoc, true);
    }

    public static List<OwnedItem> DeserializeOwnedItems(string path) {

        List<OwnedItem> loadedItems = new List<OwnedItem>();

        XDocument xmlDoc = Utils.loadXML(path);
        // Each owned_item at any depth becomes one entry. A missing child leaves that field at
        // OwnedItem's default, and a quantity that does not parse becomes -1.
        IEnumerable<XElement> ownedItems = xmlDoc.Descendants("owned_item");
        foreach (var element in ownedItems) {
            OwnedItem oi = new OwnedItem();
            foreach(var child in element.Elements()) {
                if (child.Name == "item_id") {
                    oi.ItemId = child.Value;
                } else if (child.Name == "quantity") {
                    oi.Quantity = Utils.SafeParseInt(child.Value);
                }
            }
            loadedItems.Add(oi);
        }
        return loadedItems;
    }

    public static void SerializeAttachedItems(string path, List<string> obj) {

        XDocument xmlDoc = new XDocument();
        xmlDoc.Add(new XElement("attached_items"));
        XElement root = xmlDoc.Root;

        foreach (string item in obj) {
            var attachedItem = new XElement("attached_item");
            // Setting Value stores the string as escaped text, so markup characters in an item
            // name survive the round trip.
            attachedItem.Value = item;
            root.Add(attachedItem); 
        }

        Utils.saveXML(path, xmlDoc, true);
    }

    public static List<string> DeserializeAttachedItems(string path) {

        List<string> loadedItems = new List<string>();

        XDocument xmlDoc = Utils.loadXML(path);
        IEnumerable<XElement> attachedItems = xmlDoc.Descendants("attached_item");
        foreach (var element in attachedItems) {
            // Entries keep document order; Value joins all text inside the element.
            loadedItems.Add(element.Value);
        }
        return loadedItems;
    }
}
