/*
 * Pops the marker to 1.5 times its size, then tweens it back to unit scale.
 */
using UnityEngine;

public class DepthMarker : MonoBehaviour
{
	public Transform _transform;
	public int value;

	public void Trigger()
	{
		_transform.localScale = Vector3.one * 1.5f;
		_transform.scaleTo(0.5f, Vector3.one);
	}
}
