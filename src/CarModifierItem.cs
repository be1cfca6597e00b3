/*
 * Data types for the upgrade catalogue. An item holds prices, store ids, conflicting item ids and
 * a list of modifier values. Each modifier value names a target, how it changes that target and by
 * how much. Owned asks CarItemsXmlFunctions for the stored quantity, which loads the owned list on
 * first use.
 */
using System.Xml.Serialization;
using System;
using System.Collections.Generic;

[Serializable]
public class CarModifierItem {

    public enum ModifierTypes 
    {
        EnginePower,BrakePower,
        WheelFlFwd, WheelFrFwd, WheelRrFwd, WheelRlFwd,
        WheelFlSide, WheelFrSide, WheelRrSide, WheelRlSide,
        ABSModule, TenSpeedGearbox, EmissionRemover
    };

    public const int EngineBoosterId = 1;
    public const int BrakeBoosterId = 2;

    public string Name;
    public string Id;
    public string Description;
    public string ImagePath;

    public float Price;
    public float WpPrice;
    public float IosPrice;

    public string SKU;
    public string IosSKU;
    public string WpSKU;

    public string CurrencyCode = string.Empty;

	public CarModifierItem()
	{

	}

    public List<CarModifierValue> Modifiers = new List<CarModifierValue>();

    public List<string> ConflictingItems = new List<string>();

    /// <summary>
    /// Any nonzero quantity counts as owned, including -1; a null or empty id never does.
    /// </summary>
    public bool Owned {
        get {
            if (Id == null || Id.Length == 0 || CarItemsXmlFunctions.GetOwnedItemQty(Id) == 0) return false;
            else return true;
        }
    }
}

public class CarModifierValue {
    public CarModifierItem.ModifierTypes Target;
    public EffectTypes EffectType;
    public float Value;

    public enum EffectTypes {
        ChangeTo, Multiply, Add
    }

    public CarModifierValue(CarModifierItem.ModifierTypes target, EffectTypes effectType, float value) {
        Target = target;
        EffectType = effectType;
        Value = value;
    }
    /// <summary>
    /// Used for on/off modifiers; EffectType keeps its default, ChangeTo, and Value stays 0.
    /// </summary>
    public CarModifierValue(CarModifierItem.ModifierTypes target) {
        Target = target;
    }
}
