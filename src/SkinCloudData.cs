/*
 * Serializable set of a skin's name, price, description and two stat values.
 */
using System;

[Serializable]
public class SkinCloudData
{
	public string name;

	public int bonusStats;

	public int maxStats;

	public int price;

	public string description;
}
