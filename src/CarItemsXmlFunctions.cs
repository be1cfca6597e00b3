/*
 * Loads the catalogue of car upgrade items from the CarItems XML resource and tracks which items
 * the player owns and which are attached to each car. The catalogue and the owned-item list are
 * each loaded the first time their property is read, then cached in static fields for the rest of
 * the session. Attached items are stored per car as a list of ids and looked up in the catalogue.
 * The owned list is written back to StoredData/OwnedItems.xml after every change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using System;

public static class CarItemsXmlFunctions {
    private static List<CarModifierItemCategory> itemCategories;
    private static List<OwnedItem> ownedItems;

    /// <summary>
    /// Later reads return the same list object, so changes made to it last for the session.
    /// </summary>
    public static List<CarModifierItemCategory> ItemCategories {
        get {
            if (itemCategories == null)
            {
                itemCategories = getItemCategoriesFromXml();
                return itemCategories;
            }
            else return itemCategories;
        }
    }

    public static List<OwnedItem> OwnedItems
    {
        get
        {
            if (ownedItems == null)
            {
                ownedItems = getOwnedItems();
                return ownedItems;
            }
            else return ownedItems;
        }
    }

    private static List<CarModifierItemCategory> getItemCategoriesFromXml() {

        List<CarModifierItemCategory> list = new List<CarModifierItemCategory>();
        // If the resource is missing or not valid XML, the exception is logged and the empty
        // document gives an empty catalogue.
        TextAsset carsXml = (TextAsset)Resources.Load("CarItems/CarItems");
        XDocument doc = new XDocument();

        try {
            doc = XDocument.Parse(carsXml.text);
        } catch (Exception e) {
            Debug.LogException(e);
        }

        var catedatas = from cardata in doc.Descendants("category") select cardata;

        foreach (var cate in catedatas) {

            CarModifierItemCategory category = new CarModifierItemCategory();

            // Each category needs an id attribute, or this throws. Unknown child elements are
            // ignored, and a repeated element overwrites the earlier value.
            category.Id = cate.Attribute("id").Value;
            
            foreach (var data in cate.Elements()) {
                if (data.Name == "name")
                    category.Name = data.Value;
                if (data.Name == "description")
                    category.Description = data.Value;
                if (data.Name == "image")
                    category.ImagePath = data.Value;
                if (data.Name == "items")
                    category.Items = getItemsFromNode(data);
            }
            list.Add(category);
        }

        return list;
    }

    private static List<CarModifierItem> getItemsFromNode(XElement itemsNode) {
        List<CarModifierItem> itemlist = new List<CarModifierItem>();
        // Items are taken from every descendant named item, not only direct children, and each
        // needs an id attribute.
        var items = from item in itemsNode.Descendants("item") select item;

        foreach (var it in items) {
            CarModifierItem item = new CarModifierItem();

            item.Id = it.Attribute("id").Value;

            foreach (var data in it.Elements()) {

                if (data.Name == "name")
                    item.Name = data.Value;
                // An empty store id element leaves the field null rather than an empty string.
                if (data.Name == "sku" && data.Value.Length > 0)
                    item.SKU = data.Value;
                if (data.Name == "ios_sku" && data.Value.Length > 0)
                    item.IosSKU = data.Value;
                if (data.Name == "wp_sku" && data.Value.Length > 0)
                    item.WpSKU = data.Value;
                if (data.Name == "description")
                    item.Description = data.Value;
                // -1 is passed as the fallback for prices that cannot be parsed.
                if (data.Name == "price")
					item.Price = Utils.SafeParseFloat(data.Value, -1f);
                if (data.Name == "wp_price")
                    item.WpPrice = Utils.SafeParseFloat(data.Value, -1f);
                if (data.Name == "ios_price")
                    item.IosPrice = Utils.SafeParseFloat(data.Value, -1f);
                if (data.Name == "image")
                    item.ImagePath = data.Value;
                // Each recognised modifier element adds one entry. abs_brake, ten_speed_gearbox
                // and emission_remover carry only a target, while the others take an effect and
                // value from createModValue. Unknown names are skipped, and nested elements are
                // walked as well.
                if (data.Name == "modifiers") {

                    foreach (var mod in data.Descendants()) {
                        if (mod.Name == "engine_power")
                            item.Modifiers.Add(createModValue(CarModifierItem.ModifierTypes.EnginePower, mod));
                        if (mod.Name == "brake_power")
                            item.Modifiers.Add(createModValue(CarModifierItem.ModifierTypes.BrakePower, mod));
                        if (mod.Name == "abs_brake")
                            item.Modifiers.Add(new CarModifierValue(CarModifierItem.ModifierTypes.ABSModule));
                        if (mod.Name == "ten_speed_gearbox")
                            item.Modifiers.Add(new CarModifierValue(CarModifierItem.ModifierTypes.TenSpeedGearbox));
                        if (mod.Name == "emission_remover")
                            item.Modifiers.Add(new CarModifierValue(CarModifierItem.ModifierTypes.EmissionRemover));
                        if (mod.Name == "wheel_fl_forward")
                            item.Modifiers.Add(createModValue(CarModifierItem.ModifierTypes.WheelFlFwd, mod));
                        if (mod.Name == "wheel_fr_forward")
                            item.Modifiers.Add(createModValue(CarModifierItem.ModifierTypes.WheelFrFwd, mod));
                        if (mod.Name == "wheel_rl_forward")
                            item.Modifiers.Add(createModValue(CarModifierItem.ModifierTypes.WheelRlFwd, mod));
                        if (mod.Name == "wheel_rr_forward")
                            item.Modifiers.Add(createModValue(CarModifierItem.ModifierTypes.WheelRrFwd, mod));
                        if (mod.Name == "wheel_fl_sideways")
                            item.Modifiers.Add(createModValue(CarModifierItem.ModifierTypes.WheelFlSide, mod));
                        if (mod.Name == "wheel_fr_sideways")
                            item.Modifiers.Add(createModValue(CarModifierItem.ModifierTypes.WheelFrSide, mod));
                        if (mod.Name == "wheel_rl_sideways")
                            item.Modifiers.Add(createModValue(CarModifierItem.ModifierTypes.WheelRlSide, mod));
                        if (mod.Name == "wheel_rr_sideways")
                            item.Modifiers.Add(createModValue(CarModifierItem.ModifierTypes.WheelRrSide, mod));
                    }
                }
                // Conflicts list the ids of other items; GetItemConflicts matches them against the
                // ids a car has attached.
                if (data.Name == "conflicts") {
                    foreach (var conf in data.Descendants()) {
                        if (conf.Name == "conflict_item_id") {
                            item.ConflictingItems.Add(conf.Value);
                        }
                    }
                }
            }

            itemlist.Add(item);
        }

        return itemlist;
    }


    /// <summary>
    /// The type attribute must exist or this throws. Any value other than multiply or add gives
    /// ChangeTo, as change does.
    /// </summary>
    private static CarModifierValue createModValue(CarModifierItem.ModifierTypes type, XElement modNode) {
        CarModifierValue.EffectTypes effect = CarModifierValue.EffectTypes.ChangeTo;
        if (modNode.Attribute("type").Value == "multiply") {
            effect = CarModifierValue.EffectTypes.Multiply;
        } else if (modNode.Attribute("type").Value == "add") {
            effect = CarModifierValue.EffectTypes.Add;
        } else if (modNode.Attribute("type").Value == "change") {
            effect = CarModifierValue.EffectTypes.ChangeTo;
        }
        return new CarModifierValue(type, effect, Utils.SafeParseFloat(modNode.Value, -1f));
    }

    /// <summary>
    /// Reads the ids saved for this car, so car 3 reads /StoredData/Car3AttachedItems.xml, and
    /// looks each id up in every category. An id found in two categories is added twice, an unknown
    /// id is skipped, and a null result from deserializing gives an empty list.
    /// </summary>
    public static List<CarModifierItem> LoadAttachedModifiers(int carId) {
        List<string> list = Utils.DeserializeFromXML<List<string>>(@"/StoredData/Car" + carId + "AttachedItems.xml");

		List<CarModifierItem> attachedItmes = new List<CarModifierItem>();

        if(list == null)
        {
            attachedItmes = new List<CarModifierItem>();
        }
        else
        {
            foreach (string s in list)
            {
				CarModifierItem i = null;
                foreach(var c in ItemCategories)
                {
                    i = c.Items.Find(obj => obj.Id == s);
                    if(i != null)
                    {
                        attachedItmes.Add(i);
                    }
                }
            }
        }
        return attachedItmes;
    }

    /// <summary>
    /// Returns the attached items whose own conflict lists name the checked id. The checked item's
    /// conflict list is not consulted.
    /// </summary>
    public static List<CarModifierItem> GetItemConflicts(int carId, string itemIdToCheck)
    {
        List<CarModifierItem> attachedItmes = LoadAttachedModifiers(carId);

        List<CarModifierItem> returnItems = new List<CarModifierItem>();

        foreach (var item in attachedItmes)
        {
            if (item.ConflictingItems.Contains(itemIdToCheck))
            {
                returnItems.Add(item);
            }
        }

        return returnItems;
    }

    /// <summary>
    /// Falls back to an empty list when nothing is stored, so OwnedItems is never null.
    /// </summary>
    public static List<OwnedItem> getOwnedItems()
    {
        List<OwnedItem> items = Utils.DeserializeFromXML<List<OwnedItem>>(@"/StoredData/OwnedItems.xml");
        if (items == null)
        {
            items = new List<OwnedItem>();
        }

        return items;
    }

    /// <summary>
    /// Null or empty ids are ignored. A new id is stored with qty as given. For an existing item, a
    /// stored negative quantity is never changed, qty -1 sets the quantity to -1, and any other qty
    /// is added. Example: 2 plus 3 gives 5, 2 with qty -1 gives -1, and -1 plus 3 stays -1.
    /// </summary>
    public static void AddOwnedItem(string id, int qty = 1)
    {
        if (id == null || id.Length == 0) return;

        OwnedItem oi = OwnedItems.Find(obj => obj.ItemId == id);

        if (oi == null)
        {
            oi = new OwnedItem(id, qty);
            OwnedItems.Add(oi);
        }
        else
        {
            if (oi.Quantity >= 0)
            {
                if (qty == -1)
                    oi.Quantity = -1;
                else
                    oi.Quantity += qty;
            }
        }

        Utils.SerializeToXML<List<OwnedItem>>(@"/StoredData/OwnedItems.xml", OwnedItems);
    }

    /// <summary>
    /// Unknown ids give 0, and a stored -1 is returned as -1.
    /// </summary>
    public static int GetOwnedItemQty(string id)
    {
        OwnedItem oi = OwnedItems.Find(obj => obj.ItemId == id);

        if (oi != null)
        {
            return oi.Quantity;
        }

        return 0;
    }
}
