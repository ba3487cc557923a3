using UnityEngine;

// A percentage roll that gets likelier every time it fails, and resets when it hits.
public class DiceRoll
{
	public int startChance;
	public int currentChance;

	public DiceRoll()
	{
	}

	public DiceRoll(int chance)
	{
		startChance = currentChance = chance;
	}

	public bool Roll()
	{
		if (Random.Range(0, 100) < currentChance)
		{
			currentChance = startChance;
			return true;
		}
		currentChance += startChance;
		return false;
	}
}
