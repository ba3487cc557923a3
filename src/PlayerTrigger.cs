/*
 * A live player entering this trigger takes its input restriction and move direction, then each
 * named chunk method is called by reflection.
 */
using UnityEngine;

public class PlayerTrigger : MonoBehaviour
{
	public Digger_Player.InputRestriction inputRestriction;
	public DiggerMoveDirection requiredMoveDirection;
	public Chunk chunk;
	public string[] calls;

	void OnTriggerEnter(Collider other)
	{
		Digger_Player p = other.GetComponent<Digger_Player>();
		if (p == null || p.IsDead)
			return;

		p.lastTriggerHit = this;
		p.currentInputRestriction = inputRestriction;
		p.requiredMoveDirection = requiredMoveDirection;
		for (int i = 0; i < calls.Length; i++)
		{
			chunk.GetType().GetMethod(calls[i]).Invoke(chunk, null);
		}
	}
}
