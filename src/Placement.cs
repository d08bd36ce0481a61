/*
 * Builds the four image placements for a character and reads each one's marker data straight away
 * in the constructor.
 */
using UnityEngine;

public class Placement
{
	public const int NUM_IMAGES = 4;
	
	public Character theChar;
	
	public ImagePlacement[] images = new ImagePlacement[NUM_IMAGES];
	
	public Placement( Character ch )
	{
		theChar = ch;
		
		for ( int a = 0; a < NUM_IMAGES; ++a )
		{
			images[a] = new ImagePlacement( theChar, a );
			images[a].ReadInfo();
		}
	}
}
