/*
 * Asset for one ability: the id used to look up its upgrade level, its display texts, keys into
 * the runtime ability settings for start price, price multiplier and bonus percent, and its type.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "AbilityData", menuName = "AbilityData", order = 1)]
public class AbilityData : ScriptableObject
{
	public string Id;
	public string Name;
	public string Description;
	public string StartPriceId;
	public string PriceMultiplierId;
	public string UpgradePercentId;
	public Abilities.AbilityType AbilityType;
}
