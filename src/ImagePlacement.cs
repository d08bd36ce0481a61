/*
 * Reads marker pixels from a character's placement texture and turns them into a position, a scale
 * and a rotation for each of two areas. Each area is marked by exactly two pixels of its exact
 * colour, magenta for area 0 and green for area 1. The midpoint of the two pixels gives the
 * position, the distance between them gives the scale, and their direction gives the angle.
 */
using UnityEngine;

public class ImagePlacement
{
	public const int TEXT_SIZE = 128;
	
	public Character theChar;
	
	private int imageIdx;
	public Texture2D texture;
	
	public Color[] areaCol = new Color[2] ;
	
	/// <summary>
	/// Holds two points per area, with area a at slots 2a and 2a+1, in texture coordinates from 0
	/// to 1.
	/// </summary>
	public Vector2[] texPoints = new Vector2[4];
	public int[] textIdxs = new int[2];
	public float[] scale = new float[2];
	public Vector3[] posRot = new Vector3[2];
	
	public ImagePlacement( Character ch, int i )
	{
		theChar = ch;
		imageIdx = i;
		
		areaCol[0] = new Color( 1.0f, 0.0f, 1.0f, 1.0f );
		areaCol[1] = new Color( 0.0f, 1.0f, 0.0f, 1.0f );
	}
	
	public void ReadInfo()
	{
		string address = "Graphics/Characters/" + 
						theChar.type.options.iconPath + 
						"/Placement_" + imageIdx;
		texture = Resources.Load( address ) as Texture2D;
		
		for ( int a = 0; a < 2; ++a )
		{
			textIdxs[a] = 0;
		}
		
		// Scans only the first 128 by 128 pixels. Since x is the outer loop, the first point of
		// each pair has the smaller x, or the smaller y when the x values match.
		for ( int x = 0; x < TEXT_SIZE; ++x )
		{
			for ( int y = 0; y < TEXT_SIZE; ++y )
			{
				Color col = texture.GetPixel( x, y );
				
				for ( int a = 0; a < 2; ++a )
				{
					// A pixel must match the marker colour exactly, so a blended or compressed
					// pixel is not found.
					if ( col == areaCol[a] )
					{
						if ( textIdxs[a] < 2 )
						{
							texPoints[2 * a + textIdxs[a]] = new Vector2( x / 128.0f, y / 128.0f );
							textIdxs[a]++;
						}
						else
						{
							Debug.LogWarning( "Too many points found in image" + imageIdx + " area " + a + 
								" of characer " + theChar.type.options.iconPath );
						}
					}
				}
			}
		}
		
		for ( int a = 0; a < 2; ++a )
		{
			if ( textIdxs[a] < 2 )
			{
				Debug.LogWarning( "Not enough points found in image" + imageIdx + " area " + a + 
								" of characer " + theChar.type.options.iconPath );
			}
			
			
			// When fewer than two points were found, the calculation still runs on whatever the
			// slots hold.
			Vector2 p1 = texPoints[2 * a];
			Vector2 p2 = texPoints[2 * a + 1];
			
			Vector2 pos = 0.5f * (p1 + p2);
			
			scale[a] = (p2 - p1).magnitude;
			Vector2 dir = (p2 - p1).normalized;
			
			// Acos gives an angle from 0 to pi. It is negated when dir.y is positive, and pos.y is
			// flipped because texture rows count up from the bottom. For example, the points
			// (0.25,0.5) and (0.75,0.5) give posRot (0.5,0.5,0) and a scale of 0.5.
			float rot = Mathf.Acos( Mathf.Clamp( Vector2.Dot( new Vector2( 1.0f, 0.0f ), dir ), -1.0f, 1.0f ) );
			
			if ( dir.y > 0 )
				rot = -rot;
			
			posRot[a] = new Vector3( pos.x, 1.0f - pos.y, rot );
		}
	}
}
