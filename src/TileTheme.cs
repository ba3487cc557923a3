/*
 * A theme asset holding the meshes and materials for tiles. SetTile styles a renderer and mesh
 * filter for the two destructible types and does nothing for any other type. It picks a damage
 * mesh by level and a material by depth band.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewTheme", menuName = "Themes/Tile Theme")]
public class TileTheme : ScriptableObject
{
	[Header("Theme Details")]
	public string themeName = string.Empty;

	public ThemeTypes themType;

	public ThemeTypes meshType;

	public int levelUnlock;

	public Mesh[] themeMeshJoins;

	public Mesh[] themeLavaJoins;

	[Header("Background Tiles")]
	public Material[] tilesBackgroundMaterial;

	public Color cameraBackgroundColor = new Color(0.023f, 0.11f, 0.631f, 1f);

	public float shipVertsion = 1f;

	[Header("Medium Tiles")]
	public Material[] baseTileMaterial;

	public Material previewMaterial_Medium;

	public Mesh previewMesh_Medium;

	public Mesh[] tileMeshesMedium = new Mesh[5];

	[Header("Tough Tiles")]
	public Material baseTileMaterial_Tough;

	public Material[] baseTileMaterials_Tough = new Material[2];

	public Mesh[] tileMeshesTough = new Mesh[9];

	public void SetTile(TileType tileType, Renderer ren, MeshFilter mf, int level, float depth)
	{
		if (tileType == TileType.Destructible)
		{
			// The level is clamped to the mesh array's range. Level 0 leaves the mesh filter's
			// current mesh, such as a neighbour join, unchanged.
			level = Mathf.Clamp(level, 0, tileMeshesMedium.Length - 1);
			if (level > 0)
			{
				mf.mesh = tileMeshesMedium[level];
			}
			int index = GetIndex(Mathf.Abs(depth));
			ren.material = baseTileMaterial[index];
		}
		else if (tileType == TileType.DestructibleTough)
		{
			level = Mathf.Clamp(level, 0, tileMeshesTough.Length - 1);
			if (level > 0)
			{
				mf.mesh = tileMeshesTough[level];
			}
			int index = GetIndex(Mathf.Abs(depth));
			// The band index wraps on baseTileMaterial's length, then wraps again on the tough
			// array's length with the modulo.
			ren.material = baseTileMaterials_Tough[index % baseTileMaterials_Tough.Length];
		}
	}

	private int GetIndex(float depth)
	{
		// Bands are 30 units deep, and the result is the band number wrapped by
		// baseTileMaterial.Length. For example, at depth 75 with four materials, the loop passes
		// 30 and 60 and returns 2 at the check for 90.
		int bandDepth = 30;
		int result = 0;
		for (int i = 1; i < 10000; i++)
		{
			if (depth < bandDepth * i)
			{
				return result;
			}
			result++;
			if (result >= baseTileMaterial.Length)
			{
				result = 0;
			}
		}
		// Reached only for depths of at least 299970, past the last band checked.
		return 0;
	}
}
