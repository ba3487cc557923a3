/*
 * Tints its particle systems with three colours in turn, so the fourth system gets the first
 * again.
 */
using UnityEngine;

public class ParticleKill_Player : ParticleKill
{
	public ParticleSystem[] colouredSystems;

	public void ApplyColours(Color a, Color b, Color c)
	{
		Color[] colours = { a, b, c };
		for (int i = 0; i < colouredSystems.Length; i++)
		{
			colouredSystems[i].startColor = colours[i % 3];
		}
	}
}
