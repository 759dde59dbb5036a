using UnityEngine;

// On a menu button: a tap hands its command to the MenuManager.
public class MenuCommand : MonoBehaviour
{
	public MenuManager.MenuCommandEnum command;
	public int param;

	/// <summary>
	/// Unity sends no OnClick message itself; this runs only when the UI sends one.
	/// </summary>
	private void OnClick()
	{
		// param is passed on unchanged; MenuManager decides what it means for each command.
		MenuManager.instance.OnCommand(command, param);
	}
}
