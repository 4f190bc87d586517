using System;
using System.Collections.Generic;

/// <summary>
/// The shop and its tabs.
/// </summary>
public class ShopController : MonoSingleton<ShopController>
{
	[Serializable]
	public class ShopTab
	{
		public bool show;
	}

	public List<ShopTab> tabs = new List<ShopTab>();
}
