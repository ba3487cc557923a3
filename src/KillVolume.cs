/*
 * Each playing frame, kills the player and every listed enemy whose y is above this transform's y,
 * with KillReason.Volume. LM moves the line.
 */
using UnityEngine;

public class KillVolume : MonoBehaviour
{
	public Transform _transform;

	void Update()
	{
		if (LM.inst.currentState != LevelState.Playing)
			return;

		float y = _transform.position.y;
		Digger_Player p = Digger_Player.PrimaryPlayer;
		if (p != null && p._transform.position.y > y)
		{
			p.Kill(null, null, KillReason.Volume);
		}
		for (int i = Digger_BadGuy.badGuys.Count - 1; i >= 0; i--)
		{
			if (Digger_BadGuy.badGuys[i]._transform.position.y > y)
			{
				Digger_BadGuy.badGuys[i].Kill(null, null, KillReason.Volume);
			}
		}
	}
}
