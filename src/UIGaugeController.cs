/*
 * Holds gauge rects, step percentages and a 0–1 current percentage for editor setup; Start and
 * Update have no body.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIGaugeController : MonoBehaviour
{
	public RectTransform rectRoot;

	public RectTransform rectFill;

	public RectTransform[] rectSegments;

	public float[] percentageSteps;

	[Range(0f, 1f)]
	public float currentPercentage;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
