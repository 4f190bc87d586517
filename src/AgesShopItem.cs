/*
 * Shop item that sets its mannequin's age ability to a given age and shows that age's name.
 */
using UnityEngine.UI;

public class AgesShopItem : ShopItem
{
	public Text ageName;

	public Text descriptionText;

	public AgeAbility ageAbility;

	public AgesShop shop;

	public void SetAge(AgesShop.AgeItem ageItem)
	{
		if (ageAbility == null)
		{
			ageAbility = mannequin.GetAbility<AgeAbility>();
		}
		ageAbility.SetCustom(ageAbility.ages.IndexOf(ageItem.age));
		ageName.text = ageItem.age.name;
	}
}
