/*
 * Follows a target vertically and leaves x and z alone. Shakes act only on the child camera, so
 * shaking and following don't fight. StopShaking kills the tweens and puts the camera back at the
 * local position captured in Awake.
 */
using UnityEngine;

public class CM : MonoBehaviour
{
	public static CM inst = null;

	public Camera theCamera;

	public Transform target;

	public float offsetY = -3f;

	public float followSpeed = 5f;

	public float effectMargin = 0.1f;

	private Vector3 cameraHome;

	private void Awake()
	{
		inst = this;
		cameraHome = theCamera.transform.localPosition;
	}

	private void Start()
	{
		theCamera.backgroundColor = TM.inst.GetBackgroundColor();
	}

	private void LateUpdate()
	{
		if (target == null)
			return;
		Vector3 p = transform.position;
		// The lerp factor is deltaTime times followSpeed. At 60 fps and speed 5 about 8% of the
		// gap closes each frame, settling offsetY (-3) below the target.
		p.y = Mathf.Lerp(p.y, target.position.y + offsetY, Time.deltaTime * followSpeed);
		transform.position = p;
	}

	public bool CheckEffectPosition(Vector3 pos)
	{
		Vector3 v = theCamera.WorldToViewportPoint(pos);
		return v.x > -effectMargin && v.x < 1f + effectMargin && v.y > -effectMargin && v.y < 1f + effectMargin;
	}

	public void SetDumbCam(bool state)
	{
		if (state)
			theCamera.Render();
		// Dumb mode renders one last frame, then disables the camera.
		theCamera.enabled = !state;
	}

	public void ShakeCamera(Vector3 source, float strength, float duration)
	{
		StopShaking();
		theCamera.transform.shake(duration, Vector3.one * strength, GoShakeType.Position, 1, true);
	}

	public void StopShaking()
	{
		Go.killAllTweensWithTarget(theCamera.transform);
		theCamera.transform.localPosition = cameraHome;
	}
}
