/*
 * Serializable record of one skin's shop listing, purchase state and value range.
 */
using System;

[Serializable]
public class Skin
{
	public string name;

	public int price;

	public bool bought;

	public string description;

	public int minValue;

	public int maxValue;
}
