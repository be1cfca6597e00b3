using System;

/// <summary>
/// An owned car item and how many the player has; a quantity of -1 means unlimited.
/// </summary>
[Serializable]
public class OwnedItem {
    public string ItemId;
    public int Quantity;

    public OwnedItem() {
    }

    public OwnedItem(string itemId, int quantity) {
        ItemId = itemId;
        Quantity = quantity;
    }
}
