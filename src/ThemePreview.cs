/*
 * Shows a theme's medium preview mesh and material, and plays a drop-and-bounce tween on its root.
 */
using UnityEngine;

public class ThemePreview : MonoBehaviour
{
	public MeshFilter meshMedium;

	public Renderer rendererMedium;

	public Transform root;

	public ThemeTypes themeType;

	[HideInInspector]
	public Vector3 selectedScale = Vector3.one;

	[HideInInspector]
	public Vector3 unselectedScale = Vector3.one;

	public void ApplyTheme(TileTheme theme)
	{
		themeType = theme.themType;
		meshMedium.mesh = theme.previewMesh_Medium;
		rendererMedium.material = theme.previewMaterial_Medium;
	}

	public void Bounce()
	{
		Go.killAllTweensWithTarget(root);
		// Killing existing tweens first makes repeated calls restart from y 0.5 instead of
		// stacking. The tween then returns to y 0 over 0.4 seconds with BounceOut, keeping x and
		// setting z to 0.
		root.localPosition = new Vector3(root.localPosition.x, 0.5f, 0f);
		Go.to(root, 0.4f, new GoTweenConfig().localPosition(new Vector3(root.localPosition.x, 0f, 0f)).setEaseType(GoEaseType.BounceOut));
	}
}
