/*
 * Ties shop purchase UI to one player ability, found at runtime by its full type name.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyableAbility : MonoBehaviour
{
	public string abilityTypeName;

	public Ability ability;

	public GameObject buyButton;

	public Text priceText;

	public int price;

	public bool bought;

	private void OnValidate()
	{
		if (ability != null)
		{
			abilityTypeName = ability.GetType().FullName;
		}
	}

	public void Awake()
	{
		// Takes the first player ability whose type name matches; when none matches, the
		// serialized ability stays.
		foreach (Ability ability in Player.Instance.abilities)
		{
			if (string.Equals(ability.GetType().FullName, abilityTypeName))
			{
				this.ability = ability;
				break;
			}
		}
	}
}
