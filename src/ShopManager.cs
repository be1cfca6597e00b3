/*
 * Runs the car item store and the workshop screen from one UI. It fills a horizontal scroll panel
 * with category tiles, then with the items of a chosen category. Back goes from items to
 * categories, and from categories out of the scene. In workshop mode the data comes straight from
 * CarItemsXmlFunctions and only owned items are listed; attach state is read from and written to a
 * per-car XML file. In store mode a waiting panel stays up until FixedUpdate sees the
 * PurchaseManager initialized and asks for purchasable items; PriceQueryDone then copies prices
 * onto local items and shows the categories.
 */
using UnityEngine;
using OnePF;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour 
{
	[SerializeField]
	private GameObject itemPrefab;
	[SerializeField]
	private GameObject categoryPrefab;
	
	[SerializeField]
	private Transform itemPanel;

	public Button BackButton;
	public Button RestorePurchasesButton;

	[SerializeField]
	private Transform workshopNoItemsPanel;
	[SerializeField]
	private Button workshopGoToStoreButton;

	[SerializeField]
	private GameObject okDialog;
	[SerializeField]
	private GameObject purchasingDialog;
	[SerializeField]
	private SuggestRestoringDialog suggestRestoringDialog;
	[SerializeField]
	private ItemConflictDialog itemConflictDialog;

	[SerializeField]
	private GameObject waitingPanel;
	[SerializeField]
	private Button waitingCancelButton;

	[SerializeField]
	private Button LeftArrow;
	[SerializeField]
	private Button RightArrow;
	
	/// <summary>
	/// True while category tiles fill the panel; backButtonPressed uses it to choose between
	/// leaving the scene and going back to the categories.
	/// </summary>
	private bool showingCategories;
	/// <summary>
	/// Used as the car id when GameStateManager has no selected car; it also names the XML file
	/// that holds attached items.
	/// </summary>
	private int tweakedCarId = 1001;

	[HideInInspector]
	public List<OwnedItem> OwnedItems = new List<OwnedItem>();
	private List<CarModifierItem> attachedItems = new List<CarModifierItem>();
	private List<ShopItem> visibleItemCache = new List<ShopItem>();
	/// <summary>
	/// Makes sure FixedUpdate asks for purchasable items only once, even though the PurchaseManager
	/// stays initialized on every later step.
	/// </summary>
	private bool initStarted;

	public bool WorkshopMode;

	/// <summary>
	/// Pivot x of the item panel: 0.5 centres a short list, and fullPivotPosition (never assigned,
	/// so 0) anchors a list that fills the view at its left edge.
	/// </summary>
	private float notFullPivotPosition = 0.5f;
	private float fullPivotPosition;

	private int visibleItemCount = 0;
	/// <summary>
	/// Lists with at least this many entries count as filling the view; these get the full pivot
	/// and the scroll arrows.
	/// </summary>
	private int listFilledItemCount = 3;
	// Use this for initialization
	void Start () 
	{
		BackButton.onClick.AddListener(()=>
		                               {
			backButtonPressed();
		});

		if(RestorePurchasesButton != null)
		{
			RestorePurchasesButton.onClick.AddListener(()=>
			                                           { 
				// RestorePurchases is set before QueryInventory, so the inventory query runs as a
				// restore.
				GameObject.Find("PurchaseManager").GetComponent<PurchaseManager>().RestorePurchases = true;
				GameObject.Find("PurchaseManager").GetComponent<PurchaseManager>().QueryInventory();
			});
		}

		clearItemList();

		if(WorkshopMode)
		{
			List<CarModifierItemCategory> itemCategories = CarItemsXmlFunctions.ItemCategories;
			OwnedItems = CarItemsXmlFunctions.OwnedItems;

			if(GameStateManager.Instance.SelectedCar != null)
			{
				// Picks up the selected car's tweaked id before loading attachments, so attached
				// items come from that car's file.
				tweakedCarId = GameStateManager.Instance.SelectedCar.TweakedId;
			}
			attachedItems = CarItemsXmlFunctions.LoadAttachedModifiers(tweakedCarId);
			workshopGoToStoreButton.onClick.AddListener(()=>
			{
				goToStore();
			});
			workshopNoItemsPanel.gameObject.SetActive(false);

			itemConflictDialog.conflictOkButton.onClick.AddListener(()=>{
				itemConflictDialog.conflictDialog.SetActive(false);
			});
			itemConflictDialog.conflictDialog.SetActive(false);

			// Workshop mode uses local data only, so the categories are shown at once instead of
			// waiting for a price query.
			showCategories(itemCategories);
		}
		else
		{
			waitingCancelButton.onClick.AddListener(()=>{
				GameStateManager.NavigateToPrevious(GameStateManager.CAR_SELECT_MENU);
			});
			// The waiting panel covers the store until PriceQueryDone or PriceQueryFailed hides
			// it; its cancel button leaves for the car select menu.
			waitingPanel.SetActive(true);
			GameObject.Find("PurchaseManager").GetComponent<PurchaseManager>().RestorePurchases = false;
		}
	}

	// Key presses are read once per frame; a fixed step can miss a frame or see it twice.
	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			backButtonPressed();
		}
	}

	void FixedUpdate () 
	{
		// Arrows show only when the list fills the view: left while the scroll position is above
		// 0, right while it is below 1.
		ScrollRect scrollRect = itemPanel.parent.GetComponent<ScrollRect>();
		if(visibleItemCount >= listFilledItemCount )
		{
			if(scrollRect.horizontalNormalizedPosition > 0f)
			{
				LeftArrow.gameObject.SetActive(true);
			}
			else
			{
				LeftArrow.gameObject.SetActive(false);
			}
			
			if(scrollRect.horizontalNormalizedPosition < 1f)
			{
				RightArrow.gameObject.SetActive(true);
			}
			else
			{
				RightArrow.gameObject.SetActive(false);
			}
		}
		else
		{
			RightArrow.gameObject.SetActive(false);
			LeftArrow.gameObject.SetActive(false);
		}

		// Each step scrolls one fifth of one child's share of the normalized range; with 10
		// children that is (1/10)/5 = 0.02 per fixed step.
		float scrollAmount = (1f/ itemPanel.childCount) / 5f;

		if(RightArrow.gameObject.activeSelf && RightArrow.GetComponent<InputButton>().Pressed)
		{
			if(scrollRect.horizontalNormalizedPosition < 1f)
			{
				scrollRect.horizontalNormalizedPosition = scrollRect.horizontalNormalizedPosition + scrollAmount;
			}
			else
			{
				scrollRect.horizontalNormalizedPosition = 1f;
			}
		}
		if(LeftArrow.gameObject.activeSelf && LeftArrow.GetComponent<InputButton>().Pressed)
		{
			if(scrollRect.horizontalNormalizedPosition > 0f)
			{
				scrollRect.horizontalNormalizedPosition = scrollRect.horizontalNormalizedPosition - scrollAmount;
			}
			else
			{
				scrollRect.horizontalNormalizedPosition = 0f;
			}
		}
		// Store mode only: once the PurchaseManager reports initialized, the purchasable items are
		// requested one time, guarded by initStarted.
		if(!WorkshopMode && GameObject.Find("PurchaseManager").GetComponent<PurchaseManager>() != null && 
		   GameObject.Find("PurchaseManager").GetComponent<PurchaseManager>().Intialized && !initStarted)
		{
			initStarted = true;
			GameObject.Find("PurchaseManager").GetComponent<PurchaseManager>().GetAllPurchaseableItems();
		}
	}

	/// <summary>
	/// Copies store prices onto local items, then shows the categories; this replaces the waiting
	/// panel shown in Start.
	/// </summary>
	public void PriceQueryDone(List<SkuDetails> skus)
	{
		waitingPanel.SetActive(false);
		List<CarModifierItem> allItems = new List<CarModifierItem>();
		allItems.AddRange(CarItemsXmlFunctions.ItemCategories.SelectMany(obj => obj.Items));

		foreach(var currentSku in skus)
		{
			// A store SKU matches an item through either its SKU or its IosSKU; SKUs with no local
			// item are skipped, and items with no SKU returned keep their earlier price.
			CarModifierItem localItem = allItems.Find(obj => obj.SKU == currentSku.Sku || obj.IosSKU == currentSku.Sku);

			if(localItem != null)
			{
				Debug.Log("findin item for " + currentSku.Sku);
				localItem.Price = Utils.SafeParseFloat(currentSku.PriceValue, -1f);
				// A null currency code from the store leaves the item's existing code in place.
				if(currentSku.CurrencyCode != null)
				{
					localItem.CurrencyCode = currentSku.CurrencyCode;
				}
				if(currentSku.CurrencyCode != null && currentSku.PriceValue != null && currentSku.Price != null)
				{
					Debug.Log("Item details " + currentSku.CurrencyCode + " " + currentSku.Price + " " + currentSku.PriceValue);
				}
			}
		}
		Debug.Log("query done");
		OwnedItems = CarItemsXmlFunctions.OwnedItems;
		showCategories(CarItemsXmlFunctions.ItemCategories);
	}

	public void PriceQueryFailed()
	{
		Debug.Log("PRICE QUERY FAILED");
		waitingPanel.SetActive(false);
	}

	private void showCategories(List<CarModifierItemCategory> categories)
	{
		clearItemList();
		showingCategories = true;
		// The pivot is chosen from the number of categories, the same count that visibleItemCount
		// later gives to the arrow logic.
		if(categories.Count >= listFilledItemCount)
		{
			itemPanel.GetComponent<RectTransform>().pivot = new Vector2(fullPivotPosition, 0.5f);
		}
		else
		{
			itemPanel.GetComponent<RectTransform>().pivot = new Vector2(notFullPivotPosition, 0.5f);
		}

		foreach(var category in categories)
		{
			GameObject currentObject =  (GameObject) Instantiate(categoryPrefab);
			ShopCategory shopCategory = currentObject.GetComponent<ShopCategory>();

			shopCategory.SetItemInfo(category);
			currentObject.transform.SetParent(itemPanel,false);
			Debug.Log(category.Name + "  " + category.Description);
		}
		visibleItemCount = categories.Count;
	}
	/// <summary>
	/// Replaces the panel contents with one ShopItem per listed item; the workshop lists only owned
	/// items, the store lists every item in the category.
	/// </summary>
	public void ShowItemsInCategory(CarModifierItemCategory category)
	{
		clearItemList();
		showingCategories = false;

		List<CarModifierItem> items = new List<CarModifierItem>();
		if(WorkshopMode)
		{
			// Reloaded on every call, so attach states reflect what AttachItem last wrote to the
			// XML file.
			attachedItems = CarItemsXmlFunctions.LoadAttachedModifiers(tweakedCarId);
			foreach(var item in category.Items)
			{
				if(item.Owned)
				{
					items.Add(item);
				}
			}
		}
		else
		{
			items = category.Items;
		}

		if(items.Count >= listFilledItemCount)
		{
			itemPanel.GetComponent<RectTransform>().pivot = new Vector2(fullPivotPosition, 0.5f);
		}
		else
		{
			itemPanel.GetComponent<RectTransform>().pivot = new Vector2(notFullPivotPosition, 0.5f);
		}

		foreach(var modItem in items)
		{
			GameObject currentObject =  (GameObject) Instantiate(itemPrefab);
			ShopItem shopItem = currentObject.GetComponent<ShopItem>();

			if(WorkshopMode)
			{
				shopItem.Workshop = true;

				if(WorkshopMode &&  attachedItems.Find(obj => obj.Id == modItem.Id) != null)
				{
					shopItem.SetAttached(true);
				}
				else
				{
					shopItem.SetAttached(false);
				}
			}
			else
			{
				shopItem.Workshop = false;
			}
			shopItem.SetItemInfo(modItem);

			if(!visibleItemCache.Contains(shopItem))
			{
				visibleItemCache.Add(shopItem);
			}

			currentObject.transform.SetParent(itemPanel, false);
		}
		// Drives arrow visibility in FixedUpdate; in the workshop a count of zero also shows the
		// no-items panel with its go-to-store button.
		visibleItemCount = items.Count;

		if(WorkshopMode)
		{
			if(items.Count == 0)
			{
				workshopNoItemsPanel.gameObject.SetActive(true);
			}
			else
			{
				workshopNoItemsPanel.gameObject.SetActive(false);
			}
		}
	}

	private void clearItemList()
	{
		foreach (Transform child in itemPanel)
		{
			GameObject.Destroy(child.gameObject);
		}
		// Resets to the centred pivot; the callers then pick the pivot from the new entry count.
		itemPanel.GetComponent<RectTransform>().pivot = new Vector2(notFullPivotPosition, 0.5f);
	}

	/// <summary>
	/// Toggles an item on the current car and returns true only when it ends up attached. Conflicts
	/// are checked before the toggle, and any conflict shows the dialog and returns false without
	/// writing.
	/// </summary>
	public bool AttachItem(string id)
	{
		bool attachedItem = false;

		List<CarModifierItem> conflicts = CarItemsXmlFunctions.GetItemConflicts(tweakedCarId, id);

		if(conflicts.Count > 0)
		{
			string conflictString = string.Empty;
			foreach(var conflictItem in conflicts)
			{
				conflictString = conflictString + conflictItem.Name + ", ";
			}
			// Example: conflicts A, B, C build "A, B, C, ". Trimming the final separator gives "A,
			// B, C", and replacing the last ", " gives "A, B AND C". A single conflict "A" has no
			// separator left and stays "A".
			conflictString = conflictString.Remove(conflictString.Length - 2);

			int lastIndex = conflictString.LastIndexOf(", ");

			if(lastIndex >= 0)
			{
				conflictString = conflictString.Remove(lastIndex, 2);
				conflictString = conflictString.Insert(lastIndex, " AND ");
			}
			conflictString = conflictString.ToUpper();
			itemConflictDialog.conflictDialog.SetActive(true);
			itemConflictDialog.conflictingItemsText.text = conflictString;
			return false;
		}

		List<string> attachedItemIds = CarItemsXmlFunctions.LoadAttachedModifiers(tweakedCarId).Select(obj => obj.Id).ToList();

		if(attachedItemIds.Contains(id))
		{
			Debug.Log("Removing item " + id);
			attachedItemIds.Remove(id);
			attachedItem = false;
		}
		else
		{
			Debug.Log("Adding item " + id);
			attachedItemIds.Add(id);
			attachedItem = true;
		}

		// Writes the whole id list back; for car 1001 the path is
		// "/StoredData/Car1001AttachedItems.xml".
		Utils.SerializeToXML<List<string>>("/StoredData/Car" + tweakedCarId + "AttachedItems.xml", attachedItemIds);

		return attachedItem;
	}
	private void backButtonPressed()
	{
		if(showingCategories)
		{
			GameStateManager.NavigateToPrevious(GameStateManager.CAR_SELECT_MENU);
		}
		else
		{
			showCategories(CarItemsXmlFunctions.ItemCategories);
		}
		// Going back always hides the workshop no-items panel, since the categories that replace
		// the items never use it.
		if(WorkshopMode && workshopNoItemsPanel.gameObject.activeSelf)
		{
			workshopNoItemsPanel.gameObject.SetActive(false);
		}
	}
	private void goToStore()
	{
		// The workshop menu is pushed onto the navigation stack before the store scene loads.
		GameStateManager.NavigationStack.Add(GameStateManager.WORKSHOP_MENU);
		Application.LoadLevel(GameStateManager.ITEM_SHOP_MENU);
	}

	/// <summary>
	/// Returns only the SKU field of each item, never IosSKU, whereas GetItemBySKU below matches
	/// either.
	/// </summary>
	public static List<string> GetAllItemSKUs()
	{
		List<CarModifierItem> allItems = new List<CarModifierItem>();
		allItems.AddRange(CarItemsXmlFunctions.ItemCategories.SelectMany(obj => obj.Items));

		Debug.Log("all items " + allItems.Count);

		return allItems.Select(obj => obj.SKU).ToList<string>();
	}
	public static CarModifierItem GetItemBySKU(string itemSKU)
	{
		List<CarModifierItem> allItems = new List<CarModifierItem>();
		allItems.AddRange(CarItemsXmlFunctions.ItemCategories.SelectMany(obj => obj.Items));

		return allItems.Find(obj => obj.SKU == itemSKU || obj.IosSKU == itemSKU);
	}

	public void PuchaseSuccessful(Purchase purchase, bool showDialog)
	{
		Debug.Log("Purchased item with SKU " + purchase.Sku);

		// The purchased SKU is resolved through either platform SKU. An unknown SKU only logs; the
		// purchasing dialog still closes and the OK dialog still follows.
		CarModifierItem item = GetItemBySKU(purchase.Sku);

		if(item != null)
		{
			CarItemsXmlFunctions.AddOwnedItem(item.Id, -1);
			try
			{
			}
			catch(UnityException e)
			{
				Debug.Log("Error updating items " + e.ToString());
			}
		}
		else
		{
			Debug.Log("Item with purchase SKU was not found. Possibly a test purchase?");
		}

		purchasingDialog.SetActive(false);

		if(showDialog)
		{

			okDialog.SetActive(true);
			Button okButton = okDialog.transform.FindChild("ButtonOk").GetComponent<Button>();

			// Listeners are cleared before adding, so reusing the dialog never stacks duplicate
			// close handlers.
			okButton.onClick.RemoveAllListeners();
			okButton.onClick.AddListener(()=>
			{
				okDialog.SetActive(false);
			});

			okDialog.transform.FindChild("MessageTitle").GetComponent<Text>().text = "PURCHASE COMPLETED";
			okDialog.transform.FindChild("MessageText").GetComponent<Text>().text = "THE ITEM WAS PURCHASED SUCCESSFULLY.";
		}
	}

	public void PurchaseFailed(int errorCode, string errorMessage)
	{
		purchasingDialog.SetActive(false);
		// Error code 7 offers to restore purchases; codes -1005 and -1 close the purchasing dialog
		// with no message; every other code shows the error text in the OK dialog.
		if(errorCode == 7)
		{
			suggestRestoringDialog.dialog.SetActive(true);
			suggestRestoringDialog.cancelRestoringButton.onClick.RemoveAllListeners();
			suggestRestoringDialog.doRestoringButton.onClick.RemoveAllListeners();
			suggestRestoringDialog.cancelRestoringButton.onClick.AddListener(()=>
			{
				suggestRestoringDialog.dialog.SetActive(false);
			});
			suggestRestoringDialog.doRestoringButton.onClick.AddListener(()=>
			{
				GameObject.Find("PurchaseManager").GetComponent<PurchaseManager>().RestorePurchases = true;
				GameObject.Find("PurchaseManager").GetComponent<PurchaseManager>().QueryInventory();
				suggestRestoringDialog.dialog.SetActive(false);
			});
		}
		else if(errorCode != -1005 && errorCode != -1)
		{
			showOkDialog("PURCHASE FAILED","PURCHASE COULD NOT BE COMPLETED.\nPLEASE TRY AGAIN LATER.\n" + errorMessage.ToUpper());
		}
	}

	public void BeginPurchase()
	{
		purchasingDialog.SetActive(true);
	}

	public void PurchasesRestored(List<CarModifierItem> restoredItems)
	{
		if(restoredItems.Count > 0)
		{
			// Only ShopItems under the panel now are refreshed; a category view has none, so
			// nothing is updated there.
			itemPanel.GetComponentsInChildren<ShopItem>().ToList().ForEach(obj => obj.UpdateOwnedStatus());

			if(restoredItems.Count == 1)
			{
				showOkDialog("PURCHASES RESTORED", "RESTORED 1 ITEM");
			}
			else if(restoredItems.Count > 1)
			{
				showOkDialog("PURCHASES RESTORED", "RESTORED " + restoredItems.Count + " ITEMS");
			}
		}
		else
		{
			showOkDialog("NO PURCHASES", "DID NOT FIND ANY PURCHASES TO RESTORE");
		}
	}

	private void showOkDialog(string title, string message)
	{
		okDialog.SetActive(true);
		Button okButton = okDialog.transform.FindChild("ButtonOk").GetComponent<Button>();
		
		okButton.onClick.RemoveAllListeners();
		okButton.onClick.AddListener(()=>
		                             {
			okDialog.SetActive(false);
		});
		
		okDialog.transform.FindChild("MessageTitle").GetComponent<Text>().text = title;
		okDialog.transform.FindChild("MessageText").GetComponent<Text>().text = message;
	}

    /// <summary>
    /// Serializable so Unity can fill these nested dialog references from the inspector through the
    /// SerializeField fields.
    /// </summary>
    [Serializable]
    public class SuggestRestoringDialog
    {
        public GameObject dialog;
        public Button cancelRestoringButton;
        public Button doRestoringButton;
    }

    [Serializable]
    public class ItemConflictDialog
    {
        public GameObject conflictDialog;
        public Text conflictingItemsText;
        public Button conflictOkButton;
    }
}
