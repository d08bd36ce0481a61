/*
 * Tracks one note target that may need any of the four buttons A, B, X and Y, and owns the
 * on-screen controls that show it. A constructor sets which of the four slots are required.
 * AddControls then creates one texture-region control per required slot, sometimes the present
 * variant, and registers it with UISystem. UpdateControl positions and fades a single slot, and
 * RemoveControls unregisters every slot. Time, InRange and Notes are state the caller sets and
 * reads.
 */
using UnityEngine;

public class MovingButton 
{
	private float time;
	private int numNotes;
	private int uniqueID; //for telling what note it is in the song.
	/// <summary>
	/// Indexed by the ButtonType constants 0 to 3; true marks a button this note needs.
	/// </summary>
	bool[] requires = new bool[4];
	UIControl_TextureRegion[] buttonControls = new UIControl_TextureRegion[4];
	int[] notes;
	bool inRange;
	public const int ButtonType_ButtonA = 0;
	public const int ButtonType_ButtonB = 1;
	public const int ButtonType_ButtonX = 2;
	public const int ButtonType_ButtonY = 3;
	
	public bool present = false;
	
	public bool NeedsRemove = false;
	
	//constructor for one button
	public MovingButton( int type, int note , int idx)
	{
		//clear button control list
		for (int i = 0; i < 4; i++) {
			requires[i] = false;
			buttonControls[i] = null;
		}
		// type must be 0 to 3; it becomes the only required slot, so numNotes is 1.
		requires[type] = true;
		numNotes = 1;
		notes = new int[numNotes];
		notes[0]  = note;
		// Time stays -1 until the caller sets it.
		time = -1;
		uniqueID = idx;
		inRange = false;
		
	}
	
	//basic constructor
	public MovingButton( bool[] req , int id )
	{
		//clear button control list
		for (int i = 0; i < 4; i++) {
			buttonControls[i] = null;
		}
		uniqueID = id;
		// The caller's array is kept by reference, so the required slots follow later changes to
		// it.
		requires = req;
		time = -1;
		numNotes = 0;
		// numNotes counts the true flags, e.g. {true,false,true,false} gives 2; the notes array is
		// sized to match and left holding zeros.
		for (int i = 0; i < 4; i++) {
			if (requires[i]) numNotes+= 1;
		}	
		notes = new int[numNotes];
		
	}
	
	//---------------------------------GETTERS AND SETTERS--------------------------
	public bool[] Requires {
		get {
			return requires;
		}
		set {
			requires = value;
		}
	}
	public float Time {
		get {
			return time;
		}
		set {
			time = value;
		}
	}
	
	
	public int NumNotes {
		get {
			return numNotes;	
		}
		set {
			numNotes = value;	
		}
	}
	
	public bool InRange {
		get {
			return inRange;
		}
		set {
			inRange = value;
		}
	}
	
	public int[] Notes {
		get {
			return notes;
		}
		set {
			notes = value;
		}
	}
	//--------------------------------------------------------------------
	public void  AddControls ()
	{
		for (int i = 0; i < 4; i++) {
			// Slots that already have a control are skipped, so calling this again creates no
			// duplicates.
			if (requires[i] == true && buttonControls[i] == null)
			{
				string name = "Button_" + (i+1);
				present = false;
				//create control
				if (Random.value < game.mainScreen.chancePresent){
					name = "Button_Present";
					present = true;
				}
				
				buttonControls[i] = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl( name);				
				// The unique ID is appended after creation so names differ per note, e.g.
				// "Button_2" with ID 7 becomes "Button_27".
				name = name + uniqueID;
				
				buttonControls[i].SetName(name);
				UISystem.AddControl(buttonControls[i]);
			}
			NeedsRemove = false;
		}
	}
	
	public void  RemoveControls ()
	{
		for (int i = 0; i < 4; i++) {
			if (buttonControls[i] != null)
			{
				UISystem.RemoveControl(buttonControls[i]);
				buttonControls[i]=null;
			}
		}
		inRange = false;
	}
	
	public void  UpdateControl ( int idx, Vector2 pos, float size, float alpha)
	{
		// The square is centred on pos, e.g. pos (100,50) and size 20 give x 90, y 40, 20 by 20.
		Rect dims = new Rect(pos.x - size/2,pos.y - size/2, size, size);
		if (buttonControls[idx] != null)
		{
			buttonControls[idx].SetDimensions(dims);
			buttonControls[idx].SetColour(new Color(1,1,1,alpha));
		}
	}
}
