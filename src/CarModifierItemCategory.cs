using System;
using System.Collections.Generic;

/// <summary>
/// A category of car items in the item catalogue.
/// </summary>
[Serializable]
public class CarModifierItemCategory {
    public string Id;
    public string Name;
    public string Description;
    public string ImagePath;
    public List<CarModifierItem> Items = new List<CarModifierItem>();
}
