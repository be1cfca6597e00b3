/*
 * Shows one car modifier item, either as a shop entry or, when Workshop is set, as a toggle for
 * fitting it to the car. SetItemInfo copies the id, price and owned quantity from the
 * CarModifierItem and sets the labels. A click either buys the item or, in workshop mode, attaches
 * it through ShopManager. Update refreshes the button label every frame, so changes made elsewhere
 * show up.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour {

	[SerializeField] private Button BuyButton;
	[SerializeField] private Text BuyButtonText;
	[SerializeField] private Text NameText;
	[SerializeField] private Text DescriptionText;
	[SerializeField] private Text PriceText;
	[SerializeField] private Image ItemImage;

	public string Id;
	public float Price;
	public int Quantity;
	public bool Workshop;

	// Indicates whether this item is attached to the car (if in workshop mode)
	private bool attached;

	private CarModifierItem carModItem;
	private ShopManager shopManager;

	// Use this for initialization
	void Start () {
		if (shopManager == null) {
			shopManager = GameObject.Find ("Canvas").GetComponent<ShopManager> ();
		}
		BuyButton.onClick.AddListener(() => {
			buttonClick();
		});
	}
	
	// Update is called once per frame
	void Update () {
		// In workshop mode the label follows the attached flag set by buttonClick or SetAttached.
		// Otherwise the button locks as soon as the item reports Owned, which also catches
		// purchases finished through PurchaseManager.
		if (Workshop) {
			if (attached) {
				BuyButton.GetComponentInChildren<Text>().text = "Remove from car".ToUpper();
			} else {
				BuyButton.GetComponentInChildren<Text>().text = "Add to car".ToUpper();
			}
		} else if (carModItem != null) {
			Quantity = CarItemsXmlFunctions.GetOwnedItemQty(Id);

			if (carModItem.Owned) {
				BuyButton.GetComponentInChildren<Text>().text = "Already bought".ToUpper();
				BuyButton.interactable = false;
			}
		}
	}
	
	public void SetItemInfo(CarModifierItem modItem) {
		carModItem = modItem;
		if (shopManager == null) {
			shopManager = GameObject.Find ("Canvas").GetComponent<ShopManager> ();
		}
		
		Id = modItem.Id;
		Quantity = CarItemsXmlFunctions.GetOwnedItemQty (Id);
		Price = modItem.Price;
		DescriptionText.text = modItem.Description.ToUpper();
		NameText.text = modItem.Name.ToUpper();
		ItemImage.sprite = Resources.Load<Sprite>("CarItems/" + modItem.ImagePath);

		if (modItem.Owned) {
			if (Workshop) {
				BuyButton.GetComponentInChildren<Text>().text = "Add to car".ToUpper();
			} else {
				BuyButton.GetComponentInChildren<Text>().text = "Already bought".ToUpper();
				BuyButton.interactable = false;
			}
			// Owned items show no price, so the Text component itself is destroyed; no later code
			// touches PriceText again.
			Destroy(PriceText);
		} else {
			Debug.Log (modItem.Price.ToString("0.00") + " " + modItem.CurrencyCode);
			// The price is shown with two decimals and the currency code, so a price of 1.5 with
			// code USD reads "1.50 USD".
			PriceText.text = modItem.Price.ToString("0.00") + " " + modItem.CurrencyCode;
			BuyButton.transform.FindChild("Text").GetComponent<Text>().text = "Purchase".ToUpper(); 
		}
	}
	
	// Placeholder
	private bool checkOwnedStatus() {
		return false;
	}
	private void buttonClick() {
		if (Workshop) {
			// AttachItem's return value becomes the new attached state, so a false result shows
			// "ADD TO CAR".
			attached = shopManager.AttachItem (Id);
			if (attached) {
				BuyButton.GetComponentInChildren<Text>().text = "Remove from car".ToUpper();
			} else {
				BuyButton.GetComponentInChildren<Text>().text = "Add to car".ToUpper();
			}
		} else if (carModItem.SKU != null && carModItem.SKU.Length > 0) {
			// Send off for purchase
			GameObject.Find ("PurchaseManager").GetComponent<PurchaseManager>().PurchaseItem(carModItem);
			Debug.Log ("Buying item sku " + carModItem.SKU);
		} else {
			// Just add item without payment
			Debug.Log ("Buying item id " + Id + " price " + Price);
			// Items with no SKU are added to the owned items with no payment step.
			CarItemsXmlFunctions.AddOwnedItem(Id);
		}
	}

	public void SetAttached(bool attached) {
		this.attached = attached;
	}

	/// <summary>
	/// Uses the BuyButtonText field rather than looking up the child Text, and it only locks the
	/// button; it never unlocks it.
	/// </summary>
	public void UpdateOwnedStatus() {
		Debug.Log ("begin update");
		Quantity = CarItemsXmlFunctions.GetOwnedItemQty(Id);
		if (carModItem.Owned) {
			if (BuyButtonText != null) {
				BuyButtonText.text = "Already bought".ToUpper();
			}
			if (BuyButton != null) {
				BuyButton.interactable = false;			
			}
		}
	}
}
