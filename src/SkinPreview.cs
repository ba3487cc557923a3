/*
 * Drives one skin preview model through three display states. SetState sets drill visibility,
 * skinned-mesh bone quality, a randomly picked animation clip and the drill's resting rotation.
 * UpdatePreview is meant to run every frame from outside. It eases the drill spin toward a faster
 * speed when this skin is the saved current skin and shuffle is off, and toward a slower speed
 * otherwise. The animation hash arrays let a state choose among several clips. Only Unselected has
 * more than one clip.
 */
using UnityEngine;

public class SkinPreview : MonoBehaviour
{
	public enum PreviewState
	{
		Unselected,
		Highlighted,
		Selected
	}

	private PreviewState currentState = PreviewState.Unselected;

	public Animator _animator;

	public Transform _root;

	public Transform _offset;

	public SkinnedMeshRenderer _skinnedMeshRenderer;

	public PlayerSkin skinType;

	[HideInInspector]
	public Vector3 selectedScale = Vector3.one;

	[HideInInspector]
	public Vector3 unselectedScale = Vector3.one;

	public GameObject drillRoot;

	public Transform drillSpinner;

	public bool overridedrillRotationWhileSelected;

	public Transform overrideRotationTransform;

	private float currentDrillSpeed;

	/// <summary>
	/// Clip names are hashed once per instance so that CrossFade and Play take ints instead of
	/// strings.
	/// </summary>
	private int[] unselectedAnimations = new int[3]
	{
		Animator.StringToHash("Unselected_01"),
		Animator.StringToHash("Unselected_02"),
		Animator.StringToHash("Unselected_03")
	};

	private int[] highlightedAnimations = new int[1]
	{
		Animator.StringToHash("Highlighted_01")
	};

	private int[] selectedAnimations = new int[1]
	{
		Animator.StringToHash("Selected_01")
	};

	private void Start()
	{
	}

	public void ToggleDrill(bool state)
	{
		if (drillRoot != null && drillRoot.activeSelf != state)
		{
			drillRoot.SetActive(state);
		}
	}

	public void SetState(PreviewState state)
	{
		currentState = state;
		ToggleDrill(state == PreviewState.Highlighted || state == PreviewState.Selected);
		if (_skinnedMeshRenderer != null)
		{
			// Highlighted gets four bone influences per vertex, and the other two states get two.
			_skinnedMeshRenderer.quality = ((state == PreviewState.Highlighted) ? SkinQuality.Bone4 : SkinQuality.Bone2);
		}
		// The Random skin stops here, so it gets no animation or drill rotation change, although
		// the drill visibility and mesh quality set above still apply.
		if (skinType == PlayerSkin.Random)
		{
			return;
		}
		if (_animator != null)
		{
			switch (state)
			{
			case PreviewState.Unselected:
				// Each clip starts at a random normalized time from 0 to 1, so previews entering
				// the same state do not start at the same frame. The blend lasts 0.1 seconds on
				// layer 0.
				_animator.CrossFade(unselectedAnimations[Random.Range(0, unselectedAnimations.Length)], 0.1f, 0, Random.Range(0f, 1f));
				break;
			case PreviewState.Highlighted:
				// Highlighted jumps straight to its clip with Play and does not blend.
				_animator.Play(highlightedAnimations[Random.Range(0, highlightedAnimations.Length)], 0, Random.Range(0f, 1f));
				break;
			case PreviewState.Selected:
				_animator.CrossFade(selectedAnimations[Random.Range(0, selectedAnimations.Length)], 0.1f, 0, Random.Range(0f, 1f));
				break;
			}
		}
		if (drillRoot == null)
		{
			return;
		}
		if (overridedrillRotationWhileSelected && state == PreviewState.Selected)
		{
			// overrideRotationTransform must be assigned whenever the override flag is set,
			// because it is read without a null check.
			drillRoot.transform.localRotation = overrideRotationTransform.localRotation;
		}
		else
		{
			drillRoot.transform.localEulerAngles = Vector3.zero;
		}
	}

	public void UpdatePreview()
	{
		if (drillSpinner == null)
		{
			return;
		}
		if (GM.inst.currentSaveData.CurrentPlayerSkin == skinType && !GM.inst.currentSaveData.shuffleSkin)
		{
			// Each frame the lerp factor deltaTime*5 closes part of the gap. For example, at 60
			// fps, going from 360 toward 1440, the first frame adds about 1080*0.083 ≈ 90 degrees
			// per second.
			currentDrillSpeed = Mathf.Lerp(currentDrillSpeed, 1440f, Time.deltaTime * 5f);
		}
		else
		{
			currentDrillSpeed = Mathf.Lerp(currentDrillSpeed, 360f, Time.deltaTime * 5f);
		}
		if (drillSpinner.gameObject.activeInHierarchy)
		{
			// The speed is in degrees per second, so multiplying by deltaTime gives this frame's
			// angle.
			drillSpinner.Rotate(Vector3.forward, currentDrillSpeed * Time.deltaTime, Space.Self);
		}
	}
}
