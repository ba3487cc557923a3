/*
 * Kills any digger entering the trigger and credits the linked laser tile.
 */
using UnityEngine;

public class LaserTrigger : MonoBehaviour
{
	public Tile_Laser laser;

	void OnTriggerEnter(Collider other)
	{
		Digger d = other.GetComponent<Digger>();
		if (d != null)
		{
			d.Kill(null, laser, KillReason.Laser);
		}
	}
}
