// Stand-in for NGUI's UIFont: there are no glyphs, so the printed size is measured as if every character were half a line wide.
using System.Text.RegularExpressions;
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored
	}

	const float CharacterWidth = 0.5f;

	// In NGUI's units: one line is 1 high; the caller scales by the label's size.
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (string.IsNullOrEmpty(text))
		{
			return Vector2.zero;
		}
		if (encoding)
		{
			text = Regex.Replace(text, @"\[([0-9a-fA-F]{6}|-)\]", "");
		}
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string line in lines)
		{
			longest = Mathf.Max(longest, line.Length);
		}
		return new Vector2(longest * CharacterWidth, lines.Length);
	}
}
