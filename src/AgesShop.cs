using System;
using System.Collections.Generic;

/// <summary>
/// Shop panel of ages: its i-th card previews its i-th age.
/// </summary>
public class AgesShop : ShopPanel
{
	[Serializable]
	public class AgeItem
	{
		public Age age;
	}

	public List<AgeItem> ages;

	public List<AgesShopItem> items;

	private void Start()
	{
		Initialize();
	}

	public override void Initialize()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;
		for (int i = 0; i < items.Count; i++)
		{
			items[i].shop = this;
			// Makes the card's mannequin first, in case the card hasn't woken yet.
			items[i].Initialize();
			items[i].SetAge(ages[i]);
		}
	}
}
