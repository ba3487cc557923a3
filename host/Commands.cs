/*
 * Turns one typed line into simulated input or a reflected call, stepping the engine loop between
 * each press and release so they land in separate frames. Execute switches on the first word;
 * click resolves the type, the instance and the method by reflection and checks the button Scene
 * registered for it. The answer is a usage hint or an error text, or an empty string on success.
 * The quit command sets the flag that Program's read loop stops on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// The typed commands of the start: touches, keys, button clicks, waiting, reading the screen.
public static class Commands {
	public static bool quit;
	static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>{
		{"up", KeyCode.UpArrow}, {"down", KeyCode.DownArrow}, {"left", KeyCode.LeftArrow}, {"right", KeyCode.RightArrow},
		{"confirm", KeyCode.Return}, {"cancel", KeyCode.Escape}, {"pause", KeyCode.P}
	};
	/// <summary>
	/// Each swipe step moves 250 pixels along one of these directions, so a swipe covers 500 pixels
	/// in all.
	/// </summary>
	static readonly Dictionary<string, Vector2> swipes = new Dictionary<string, Vector2>{
		{"left", Vector2.left}, {"right", Vector2.right}, {"up", Vector2.up}, {"down", Vector2.down}
	};

	public static string Execute(string line){
		string[] words = line.Trim().Split(new[]{' '}, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0) return "";
		Vector3 centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		switch(words[0]){
		case "tap":
			Input.SetMousePosition(centre);
			Input.SetMouseButton(0, true);
			EngineLoop.Step();
			Input.SetMouseButton(0, false);
			EngineLoop.Step();
			// The list is searched from its end, so the last registered button that passes
			// AcceptsTap gets the click, whatever the pointer's position.
			Button target = Scene.screenButtons.LastOrDefault(AcceptsTap);
			if(target != null) target.onClick.Invoke();
			EngineLoop.Step();
			return "";
		case "swipe":
			if(words.Length < 2 || !swipes.ContainsKey(words[1]) || words.Length > 2 && words[2] != "top") return "swipe left|right|up|down [top]";
			if(words.Length > 2) centre.y = Screen.height * 0.7f;
			Input.SetMousePosition(centre);
			Input.SetMouseButton(0, true);
			EngineLoop.Step();
			for(int i = 1; i <= 2; i++){
				// Example on a 1080x1920 screen: swipe right goes from (540, 960) to (790, 960)
				// and then to (1040, 960), one frame each.
				Input.SetMousePosition(centre + (Vector3)(swipes[words[1]] * 250f * i));
				EngineLoop.Step();
			}
			Input.SetMouseButton(0, false);
			EngineLoop.Step();
			return "";
		case "key":
			if(words.Length < 2 || !keys.ContainsKey(words[1])) return "key up|down|left|right|confirm|cancel|pause";
			Input.SetKey(keys[words[1]], true);
			EngineLoop.Step();
			Input.SetKey(keys[words[1]], false);
			EngineLoop.Step();
			return "";
		case "click":
			return words.Length < 2 ? "click Type[#N].Method [args]" : Click(words[1], words.Skip(2).ToArray());
		case "wait":
			float seconds;
			if(words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return "wait S";
			EngineLoop.Run(seconds);
			return "";
		case "screen":
			return DescribeScreen();
		case "quit":
			// OnApplicationQuit is called on each MonoBehaviour found, whether public or not,
			// before quit is set.
			foreach(MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()){
				MethodInfo m = mb.GetType().GetMethod("OnApplicationQuit", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if(m != null) m.Invoke(mb, null);
			}
			quit = true;
			return "";
		}
		return "unknown command: " + words[0];
	}

	static bool AcceptsTap(Button button){
		return button != null && button.gameObject.activeInHierarchy && InGroups(button.transform, g => g.blocksRaycasts && g.interactable);
	}

	/// <summary>
	/// Every CanvasGroup from t up to the root must pass, and a chain with no groups at all passes.
	/// </summary>
	static bool InGroups(Transform t, Func<CanvasGroup, bool> accepts){
		for(; t != null; t = t.parent){
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if(group != null && !accepts(group)) return false;
		}
		return true;
	}

	// A button under a hidden canvas, hidden or disabled can't be pressed.
	public static bool Pressable(Component key){
		// A null key has nothing to check, so it counts as pressable.
		return key == null || key.gameObject.activeInHierarchy && !(key is UIKey k && k.disabled) && InGroups(key.transform, g => g.alpha > 0f);
	}

	// Acts on the N-th instance on screen (active, under an open panel); a panel's opener acts only while the panel is closed.
	static string Click(string name, string[] args){
		int dot = name.LastIndexOf('.'), n = 1;
		// Example: Panel_Settings#2.OnClickedRow gives part {Panel_Settings, 2} and n = 2. A name
		// with no dot gives the usage text, and Math.Max keeps Substring valid in that case.
		string[] part = name.Substring(0, Math.Max(dot, 0)).Split('#');
		if(dot < 0 || part.Length > 2 || part.Length == 2 && !int.TryParse(part[1], out n)) return "click Type[#N].Method [args]";
		string methodName = name.Substring(dot + 1);
		name = part[0] + "." + methodName;
		Type type = typeof(UIContainer).Assembly.GetType(part[0]);
		if(type == null) return "no type " + part[0];
		// Takes the first method of that name whose parameters beyond the given args are all
		// optional.
		MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
		if(method == null) return "no method " + name;
		Func<Component, Component> key;
		// A key registered with these exact arguments wins over one registered for the bare
		// Type.Method.
		if(!Scene.keys.TryGetValue(string.Join(" ", new[]{name}.Concat(args)), out key)) Scene.keys.TryGetValue(name, out key);
		bool opener = method.Name == "FocusOnThis" && key != null;
		Behaviour[] all = UnityEngine.Object.FindObjectsOfType(type).Cast<Behaviour>().Where(b => b.isActiveAndEnabled).ToArray();
		if(all.Length == 0) return "no " + type.Name + " in the scene";
		// Instances under a stacked UIContainer, or under no UIContainer, count as on screen,
		// while an opener needs its panel to be off the stack. The n-th match in find order is
		// taken.
		Behaviour target = all.Where(b => opener != (b.GetComponentInParent<UIContainer>()?.IsInContainerStack() ?? true)).ElementAtOrDefault(n - 1);
		if(target == null) return opener ? type.Name + " is open already" : type.Name + (n > 1 ? " #" + n : "") + " is not on screen";
		if(key != null && !Pressable(key(target))) return "the key is disabled";
		ParameterInfo[] parameters = method.GetParameters();
		object[] values = new object[parameters.Length];
		for(int i = 0; i < parameters.Length; i++){
			Type p = parameters[i].ParameterType;
			try{
				// Missing args take the parameters' defaults. Enums parse by name, ignoring case,
				// and other types go through Convert in the invariant culture.
				values[i] = i >= args.Length ? parameters[i].DefaultValue : p.IsEnum ? Enum.Parse(p, args[i], true) : Convert.ChangeType(args[i], p, CultureInfo.InvariantCulture);
			}catch(Exception e) when(e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException){
				return "cannot read " + args[i] + " as " + p.Name;
			}
		}
		object result;
		try{
			result = method.Invoke(target, values);
		}catch(TargetInvocationException e){
			// An exception from the invoked method comes back as text instead of stopping the
			// host.
			return e.InnerException.ToString();
		}
		// An iterator's body runs only once it is started, so it is handed to StartCoroutine on
		// the target.
		if(result is System.Collections.IEnumerator) ((MonoBehaviour)target).StartCoroutine((System.Collections.IEnumerator)result);
		EngineLoop.Step();
		return "";
	}

	public static string DescribeScreen(){
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("panel: " + (UIContainer.currentContainer != null ? UIContainer.currentContainer.gameObject.name : "none"));
		Scene.Describe(sb);
		// Only active, non-empty texts with alpha above 0 and no zero-alpha group above them are
		// listed, and line breaks become spaces.
		foreach(Text text in Scene.root.GetComponentsInChildren<Text>(false)){
			if(!string.IsNullOrEmpty(text.text) && text.color.a > 0f && InGroups(text.transform, g => g.alpha > 0f)) sb.AppendLine(text.gameObject.name + ": " + text.text.Replace("\n", " "));
		}
		return sb.ToString().TrimEnd();
	}
}
