/*
 * Keeps a list of per-frame callbacks: Update calls every registered delegate once, in the order
 * they were added, and Reset empties the list.
 */
using System.Collections.Generic;

public static class Middleware
{
	public delegate void UpdateDelegate();

	static List<UpdateDelegate> delegates = new List<UpdateDelegate>();

	public static void AddUpdateDelegate(UpdateDelegate d)
	{
		delegates.Add(d);
	}

	public static void RemoveUpdateDelegate(UpdateDelegate d)
	{
		delegates.Remove(d);
	}

	// a fresh start: no delegates left from an earlier one
	public static void Reset()
	{
		delegates.Clear();
	}

	public static void Update()
	{
		// Iterating a copy lets a delegate add or remove delegates during the pass; a delegate
		// removed mid-pass is still called this time.
		foreach (UpdateDelegate d in delegates.ToArray())
			d();
	}
}
