using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// What Unity's scene load does: creates the scene's objects from the game's classes under one root, sets what the inspector held, then wakes them.
public static partial class Scene {
	public static GameObject root;
	public static List<Button> screenButtons = new List<Button>();
	public static Dictionary<string, UIKey> keys = new Dictionary<string, UIKey>();

	public static void Build(){
		EngineLoop.Reset();
		Random.InitState(0);
		screenButtons.Clear();
		keys.Clear();
		root = new GameObject("Scene");
		root.SetActive(false);
		BuildMenu();
		BuildRun();
		BuildRunUI();
		BuildCards();
		BuildCustomise();
		WireMenu();
		WireRun();
		WireRunUI();
		WireCards();
		WireCustomise();
		root.SetActive(true);
	}

	static partial void BuildMenu();
	static partial void BuildRun();
	static partial void BuildRunUI();
	static partial void BuildCards();
	static partial void BuildCustomise();
	static partial void WireMenu();
	static partial void WireRun();
	static partial void WireRunUI();
	static partial void WireCards();
	static partial void WireCustomise();
	static partial void DescribeMenu(StringBuilder sb);
	static partial void DescribeRun(StringBuilder sb);

	public static void Describe(StringBuilder sb){
		DescribeMenu(sb);
		DescribeRun(sb);
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent != null ? parent : root.transform, false);
		return go.AddComponent<T>();
	}

	public static T Find<T>() where T : Component {
		return root.GetComponentInChildren<T>(true);
	}
}
