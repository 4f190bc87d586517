/*
 * Shop entry that fills its texts from an assigned Skin after the base mannequin setup, and
 * forwards clicks to its panel along with its index.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinShopItem : ShopItem
{
	public Text priceText;

	public Text stateText;

	public Text skinName;

	public Text descriptionText;

	public int price;

	public int index;

	private Skin skin;

	public ShopPanel shop;

	public bool Bought
	{
		set
		{
			priceText.gameObject.SetActive(!value);
			stateText.gameObject.SetActive(value);
		}
	}

	public Skin Skin
	{
		get
		{
			return skin;
		}
		set
		{
			skin = value;
			// Clearing the flag makes Initialize run again, so the texts show the new skin.
			this.initialized = false;
			Initialize();
		}
	}

	private void Awake()
	{
		Initialize();
	}

	public override void Initialize()
	{
		if (!initialized)
		{
			base.Initialize();
			if (skin != null)
			{
				priceText.text = skin.price.ToString();
				// Index 0 always shows as bought, which hides its price.
				Bought = index == 0 || skin.bought;
				skinName.text = skin.name;
				descriptionText.text = skin.description;
			}
		}
	}

	public void Select()
	{
		shop.Select(index);
	}
}
