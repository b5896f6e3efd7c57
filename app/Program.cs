using System;
using UnityEngine;

// The start: builds the scene in the program's folder and runs the frame loop on typed commands.
public static class Program
{
	static void Main()
	{
		Scene.Build(AppContext.BaseDirectory);
		EngineHost.Run(Console.In, Console.Out);
	}
}
