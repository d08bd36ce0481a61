/*
 * Holds a song's timing adjustments, hit and miss sound names and a playOver count.
 */
using UnityEngine;

public class SongConfig
{
	public double	timeAdjuster;
	public double	songButtonAdjust;
	public double	offset; 
	
	public double	timeAdjusterPerSec;

	//Simon stuff
	public string	hitSound;
	public string	missSound;
	public int		playOver;
}
