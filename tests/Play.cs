using System;
using System.IO;

// Plays the game through the host, as the tests do.
public static class Play
{
	// the host's start (--start, --prefs, --size, --platform), its log left out
	public static void Start(params string[] args)
	{
		TextWriter old = Console.Out;
		// Start prints its own log; it is dropped so it never shows up in a later Run's output.
		Console.SetOut(TextWriter.Null);
		try
		{
			Program.Start(args);
		}
		finally
		{
			// Restored even when Start throws, so later output still reaches the console.
			Console.SetOut(old);
		}
	}

	// runs host commands, one a line; returns everything printed meanwhile (the game's log too)
	public static string Run(string script)
	{
		TextWriter old = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			foreach (string line in script.Split('\n'))
				Program.Command(line);
		}
		finally
		{
			Console.SetOut(old);
		}
		return log.ToString();
	}
}
