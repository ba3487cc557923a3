using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// What Unity's scene load does: creates the scene's objects from the game's classes under one root, sets what the inspector held, then wakes them.
public static partial class Scene {
	public static GameObject root;
	public static List<Button> screenButtons = new List<Button>();
	public static Dictionary<string, System.Func<Component, Component>> keys = new Dictionary<string, System.Func<Component, Component>>();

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

	// A new object under parent (the scene's root by default) with component T (or its own Transform); rect gives it a RectTransform.
	public static T Add<T>(string name, Transform parent = null, bool rect = false) where T : Component {
		GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		go.transform.SetParent(parent != null ? parent : root.transform, false);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// A UI object with a RectTransform under parent, with component T.
	static T UI<T>(string name, Transform parent) where T : Component {
		return Add<T>(name, parent, true);
	}

	public static T Find<T>() where T : Component {
		return root.GetComponentInChildren<T>(true);
	}

	// Points a field at the scene's real object, dropping the placeholder child the serialised-field filling made for it (kept when real is that very object).
	static T Replace<T>(T placeholder, T real) where T : UnityEngine.Object {
		GameObject g = placeholder as GameObject ?? (placeholder as Component)?.gameObject;
		if(g != null && (real as GameObject ?? (real as Component)?.gameObject) != g) UnityEngine.Object.DestroyImmediate(g);
		return real;
	}

	// The buttons (or objects) a click goes through: it is refused while the button is hidden or disabled; a panel's FocusOnThis among them is its opener.
	static void Keys(Component panel, params (string method, Component key)[] buttons){
		foreach((string method, Component key) in buttons) keys[panel.GetType().Name + "." + method] = _ => key;
	}

	// The same, for a type with many instances: the button found on the instance clicked.
	static void Keys<T>(T prefab, params (string method, System.Func<T, Component> key)[] buttons) where T : Component {
		foreach((string method, System.Func<T, Component> key) in buttons) keys[typeof(T).Name + "." + method] = c => key((T)c);
	}

	// A file of src/Data (copied next to the build), read with TinyJSON.
	static T Data<T>(string file){
		return TinyJSON.JSON.Load(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Data", file))).Make<T>();
	}
}
