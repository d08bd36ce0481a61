/*
 * Base class for game screens. It keeps at most one popup at a time in mainPop and runs
 * full-screen black fades. Update moves the fade alpha each frame, and OnGUI draws the black
 * texture at that alpha. After a fade out, OnFadedOut runs once, and the screen stays black until
 * FadeIn is called. Init must run before OnGUI so that the fade texture is loaded.
 */
using UnityEngine;

public abstract class GameScreen : Messenger
{
	/// <summary>
	/// Holds the only open popup. The Add methods do nothing while it is set, and it is cleared by
	/// the popup callbacks or by RemoveCharPopup.
	/// </summary>
	public SlideOn mainPop = null;

	private Texture fadeImage = null;
	
	//fading
	public float fadeOutTime = -1.0f;
	private float fadeInTime = -1.0f;
	private float currentFadeTime;
	private int fadeOutOption = -1;
	private float fadeAlpha = -1;
	
	/// <summary>
	/// Multiplies the fade-out alpha by (1 + overFade), so the screen reaches full black before the
	/// fade time is up; at 0 it has no effect.
	/// </summary>
	private float overFade = 0.0f;
	
	/// <summary>
	/// Set by OnGUI once a frame has been drawn fully black. Update waits for this before calling
	/// OnFadedOut, so the callback never runs while the old screen can still be seen.
	/// </summary>
	private bool hadBlackRender = false;
	private bool calledCallback = false;
	
	//minigames
	public const int MINIGAMES_POGO = 0;
	public const int MINIGAMES_MEMORY = 1;
	public const int MINIGAMES_SKATE = 2;
	public const int MINIGAMES_SING = 3;
	public const int NUM_MINIGAMES = 4;
	
	public bool isZoo = false;
	
	public GameScreen()
	{
		
	}
	
	public virtual void Init()
	{
		fadeImage = Resources.Load( "Graphics/BlankBlack" ) as Texture;
	}
	
	public void FadeOut( float time, int opt = -1 )
	{		
		fadeOutTime = time;
		fadeInTime = -1.0f;
		
		currentFadeTime = 0.0f;
		fadeOutOption = opt;
		
		fadeAlpha = 0.0f;
		
		hadBlackRender = false;
		calledCallback = false;
	}
	
	public virtual void ForceMove( Vector2 pos )
	{
		
	}
	
	public void AddChoicePopup( string txt, string but1, string but2, int pass = 0 )
	{
		if ( mainPop != null ) return;
		
		mainPop = new ChoicePop( this, txt, but1, but2, pass );
	}
	
	public override void HelpSlidOut()
	{
		mainPop = null;
		
		base.HelpSlidOut();
	}
	
	public override void ChoiceMade( int choice, int passParam )
	{
		mainPop = null;
		
		base.ChoiceMade( choice, passParam );
	}
	
	public void AddMoneyStorePopup( int area = 0, bool startIn = false )
	{
		if ( mainPop != null ) return;
		
		mainPop = new MoneyStore( this, area );
		
		if ( startIn )
		{
			// With startIn, the store skips its slide-in animation and starts fully shown.
			mainPop.state = SlideOn.STATE_SHOWN;
		}
		else
		{
			// Runs one update with no elapsed time so the popup sets itself up straight away.
			mainPop.Update( 0.0f );
		}
	}
	
	public void AddPetStorePopup( int area = 0 )
	{
		if ( mainPop != null ) return;
		
		mainPop = new PetStore( this, area );
		
		mainPop.Update( 0.0f );
	}
	
	public virtual void StatsChanged()
	{
		
	}
	
	public void RemoveCharPopup()
	{
		if ( mainPop == null ) return;
		
		mainPop.Cleanup();
		mainPop = null;
	}
	
	public void FadeIn( float time, int opt = -1 )
	{		
		fadeOutTime = -1.0f;
		fadeInTime = time;
		
		currentFadeTime = 0.0f;
		fadeOutOption = opt;
		
		fadeAlpha = 1.0f;
	}
	
	
	public virtual void LoadRelativityContent()
	{
		
	}
	
	/// <summary>
	/// A negative alpha, which Update sets when no fade is running, draws nothing. Alpha is capped
	/// at 1.
	/// </summary>
	public virtual void OnGUI()
	{
		if ( fadeAlpha > 0.0f )
		{
			float alp = fadeAlpha;
			
			if ( alp >= 1.0f )
			{
				hadBlackRender = true;
				
				alp = 1.0f;
			}
			else
				hadBlackRender = false;
			
			GUI.color = new Color( 1.0f, 1.0f, 1.0f, alp );
			
			GUI.DrawTexture( new Rect( 0.0f, 0.0f, Screen.width, Screen.height ), fadeImage );
			
			GUI.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		}
	}
	
	public virtual void OnApplicationFocus( bool gain )
	{
		
	}
	
	public virtual void OnApplicationPause( bool start )
	{
		
	}
	
	public virtual void OnScreenResChanged()
	{
		
	}
	
	public virtual bool OnFadedOut( int option )
	{
		return false;
	}
	
	public virtual bool Update( float elapsed )
	{
		if ( fadeOutTime > 0.0f )
		{
			// Alpha rises from 0 to 1 over the fade. For example, with a time of 0.5 and 0.25
			// seconds gone, perc is 0.5 and alpha is 0.5.
			float perc = (fadeOutTime - currentFadeTime) / fadeOutTime;
			
			fadeAlpha = 1.0f - perc;
			
			fadeAlpha *= 1.0f + overFade;
			
			currentFadeTime += elapsed;
			
			if ( currentFadeTime > fadeOutTime )
			{
				if ( hadBlackRender )
				{
					if ( !calledCallback )
					{
						OnFadedOut( fadeOutOption );
						calledCallback = true;
					}
					
					// Holding the time at the end keeps the alpha at 1, so the screen stays black
					// after the fade out until FadeIn is called.
					currentFadeTime = fadeOutTime;
				}
			}
		}
		else if ( fadeInTime > 0.0f )
		{
			float perc = (fadeInTime - currentFadeTime) / fadeInTime;
			
			fadeAlpha = perc;
			
			currentFadeTime += elapsed;
			
			if ( currentFadeTime > fadeInTime )
			{
				// Clearing fadeInTime lets the next Update reach the branch that sets alpha to -1,
				// which stops the drawing.
				fadeInTime = -1.0f;
				currentFadeTime = 0.0f;
			}
		}
		else
		{
			fadeAlpha = -1.0f;
		}
		
		return false;
	}
	
	public virtual void OnActivate()
	{
		
	}
	
	public virtual void OnDeactivate()
	{
		
	}
}
