// Starts the game: the scenes in build order, the main menu, then commands from standard input.
using System;
using System.IO;

public static class Program {
	public static void Main(string[] args) {
		string prefs = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "citybus.prefs");
		Runner runner = new Runner(prefs, Console.Out);
		string line;
		while (!runner.Quit && (line = Console.ReadLine()) != null) runner.Run(line);
	}
}
