// Stand-in for NGUI's UILabel: keeps its text (null becomes "", as in NGUI) and line width; nothing is drawn.
public class UILabel : UIWidget
{
	string mText = "";

	public int lineWidth;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
