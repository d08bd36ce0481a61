/*
 * Holds one public static flag, enableMap, initially true and writable anywhere.
 */
using UnityEngine;

public class GameDebug
{
	public static bool enableMap = true;
}
