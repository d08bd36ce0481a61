/*
 * Base class whose virtual callbacks for button clicks, choices, finished slides and help panels
 * do nothing unless a subclass overrides them.
 */
using UnityEngine;

public class Messenger {

    public const int Flag_MoveCamera = 1;
    public const int Flag_Close = 1;
    /// <summary>
    /// Returns game.The on each access instead of keeping its own reference.
    /// </summary>
    public game game { get { return game.The; } }

    public virtual void ButtonClicked( int button, Messenger clicker ) {}
    public virtual void ChoiceMade( int choice, int passParam ) { }
    public virtual void SlideFinished() { }
    public virtual void HelpSlidOut() { }
}
