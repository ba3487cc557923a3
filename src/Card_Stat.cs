using UnityEngine;
using System.Reflection;

// Adds amount to one CardBonusInfo field by name (bools are switched on); multiply cards scale it instead (use SecondPass).
[CreateAssetMenu(fileName = "NewCard", menuName = "Cards/Stat")]
public class Card_Stat : Card
{
	public string stat = "cashMultiplier";
	public float amount;
	public bool multiply;

	public override void ApplyStatBonuses(CardBonusInfo bonus)
	{
		FieldInfo f = typeof(CardBonusInfo).GetField(stat);
		if (f.FieldType == typeof(bool))
			f.SetValue(bonus, true);
		else if (f.FieldType == typeof(int))
			f.SetValue(bonus, multiply ? (int)((int)f.GetValue(bonus) * amount) : (int)f.GetValue(bonus) + (int)amount);
		else
			f.SetValue(bonus, multiply ? (float)f.GetValue(bonus) * amount : (float)f.GetValue(bonus) + amount);
		base.ApplyStatBonuses(bonus);
	}

	public override float GetAdditionalGemMultiplier()
	{
		return stat == "cashMultiplier" && !multiply ? amount : 0f;
	}
}
