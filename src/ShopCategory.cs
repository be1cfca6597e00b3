/*
 * Shows one car modifier category as a card. SetItemInfo fills the upper-cased name and
 * description and loads the category sprite, and clicking the open button asks the ShopManager on
 * the "Canvas" object to list that category's items. Both Start and SetItemInfo look up the
 * manager when it is unset, so SetItemInfo can run before Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCategory : MonoBehaviour {
	[SerializeField] private Button OpenButton;
	[SerializeField] private Text NameText;
	[SerializeField] private Text DescriptionText;
	[SerializeField] private Image ItemImage;

	public string Id;

	private CarModifierItemCategory category;
	private ShopManager shopManager;

	// Use this for initialization
	void Start () {
		if (shopManager == null) {
			shopManager = GameObject.Find ("Canvas").GetComponent<ShopManager> ();
		}
		OpenButton.onClick.AddListener(() => {
			buttonClick();
		});
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetItemInfo(CarModifierItemCategory cat) {
		if (shopManager == null) {
			shopManager = GameObject.Find ("Canvas").GetComponent<ShopManager> ();
		}

		category = cat;
		Id = cat.Id;
		DescriptionText.text = cat.Description.ToUpper();
		NameText.text = cat.Name.ToUpper();
		
		// Resources.Load returns null when no sprite exists at that path, which leaves the image
		// with no sprite.
		ItemImage.sprite = Resources.Load<Sprite>("CarItems/" + cat.ImagePath);
	}

	// Placeholder
	private bool checkOwnedStatus() {
		return false;
	}
	private void buttonClick() {
		// Show items in this category
		shopManager.ShowItemsInCategory(category);
	}
}
