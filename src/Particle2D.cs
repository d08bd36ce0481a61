/*
 * A short-lived 2D sprite that moves from a start to an end position over a fixed time while its
 * size changes linearly and it fades out. The full constructor creates and registers its UI
 * control at once. The owning ParticleManager2D calls Update each frame. When the timer runs out,
 * the particle removes its control and asks the manager to unlink it. Next and Layer are the links
 * that manager uses.
 */
using UnityEngine;


public class Particle2D 
{

	
	//attributes
	protected float timer;
	protected float totalTime;
	protected Vector2 startPosition;
	protected Vector2 endPosition;
	protected Particle2D next;
	protected float startSize;
	protected float endSize;
	protected string imageName;
	protected Color tint;
	protected int layer;	
	public UIControl_TextureRegion particleImage;
	
	private ParticleManager2D manager;
	
	public Particle2D(){
		// Layer -1 marks a particle that is in no manager list.
		Layer = -1;
	}
	
	public Particle2D(ParticleManager2D man, Vector2 startPos , Vector2 endPos , float time ,string imN,float startS, float endS)
	{
		manager = man;
		startPosition = startPos;
		endPosition = endPos;
		totalTime  = time;
		Layer = -1;
		// The timer counts down from totalTime to 0.
		timer = totalTime;
		imageName = imN;
		startSize = startS;
		endSize = endS;
		
		tint = Color.white;
		//load image here
		particleImage = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl(imageName);
		UISystem.AddControl(particleImage);
		//override with new pos
		UpdateControl();		
	}
	
	//getters and setters
	public Vector2 StartPosition {
		get {
			return startPosition;	
		}
		set {
			startPosition = value;	
		}
	}
	
	public Color Tint {
		get {
			return tint;	
		}
		set {
			tint = value;	
		}
	}
	
	
	public Vector2 EndPosition {
		get {
			return endPosition;	
		}
		set {
			endPosition = value;	
		}
	}
	
	public Particle2D Next {
		get {
			return next;	
		}
		set {
			next = value;
		}
	}
	public float Timer{
		get {
			return timer;	
		}
		set {
			timer = value;	
		}
	}
	
	public int Layer {
		get {
			return layer;	
		}
		set {
			layer = value;	
		}
	}
	
	
	//methods
	public void  Update ( float elapsed)
	{
		//decrement timer
		timer -= elapsed;
		
		//if time is exceeded
		if (timer < 0)
		{
			// The return skips UpdateControl, so the removed control is not touched again.
			UISystem.RemoveControl(particleImage);
			manager.RemoveParticle(this);
			return;	
		}	
		
		//update the position
		UpdateControl();
	}
	
	public void  UpdateControl (){
		
		// progressEnd runs from 1 down to 0; e.g. totalTime 2 and timer 0.5 give 0.25, so pos is a
		// quarter of the start plus three quarters of the end.
		float progressEnd = timer / totalTime; //how close it is to its end
		float progressStart = 1.0f - progressEnd;
		
		
		Vector2 pos = startPosition*progressEnd + endPosition*progressStart;
		
		float size = startSize + (endSize -startSize)*progressStart;
		
		
		// Alpha falls with the square of remaining time, e.g. 0.25 remaining gives 0.0625 of
		// tint.a.
		float alpha = (progressEnd)*(progressEnd)*tint.a;
		
		// size is a half-width: the rect spans 2*size around pos, with each value truncated to
		// int.
		Rect dims = new Rect((int)pos.x - (int)size,(int)pos.y - (int)size, 2*(int)size, 2*(int)size);
		
		Color col = tint;
		col.a = alpha;
		
		particleImage.SetDimensions(dims);
		particleImage.SetColour(col);
	}
}
