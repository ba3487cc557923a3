using System;
using UnityEngine;

// The start: builds the scene, then runs the frame loop on the typed commands until `quit` or the end of input.
public static class Program {
	public static int Main(){
		Scene.Build();
		EngineLoop.Step();
		string line;
		while(!Commands.quit && (line = Console.ReadLine()) != null){
			string answer = Commands.Execute(line);
			if(answer.Length > 0) Console.WriteLine(answer);
		}
		if(!Commands.quit) Commands.Execute("quit");
		return 0;
	}
}
