using Priralin;

// The selected pet at the bottom right: its three stat bars, and its name on a button
// (buttonCorner) that opens the character popup.
public class CornerStats : StatBars
{
	public UIControl_Container cornerRoot = null;
	public UIControl_Label nameLabel = null;

	public CornerStats(Character ch) : base(ch)
	{
		offset = "78%sw,70%sh";
		separate = 0.06f;
	}

	public override void AddControls()
	{
		if (cornerRoot == null)
		{
			cornerRoot = UISystem.CreateControl<UIControl_Container>("cornerStats");
			game.The.ui.Add(cornerRoot, true, -1);
			nameLabel = cornerRoot.FindControl<UIControl_Label>("cornerName", true);
		}

		base.AddControls();
		UpdateInfo();
	}

	public override void UpdateInfo()
	{
		base.UpdateInfo();

		if (nameLabel != null)
			nameLabel.text = theChar.name;
	}

	public override void RemoveControls()
	{
		base.RemoveControls();

		if (cornerRoot != null)
		{
			game.The.ui.Remove(cornerRoot);
			cornerRoot = null;
			nameLabel = null;
		}
	}

	// the bars follow the stats as they change with time
	public override void Update(float elapsed)
	{
		UpdateBarInfo();
		base.Update(elapsed);
	}
}
