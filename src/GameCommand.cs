using UnityEngine;

// On a game button: a tap hands its command to the GameManager.
public class GameCommand : MonoBehaviour
{
	public GameManager.GameCommandEnum command;
	public int param;

	private void OnClick()
	{
		GameManager.instance.OnCommand(command, param);
	}
}
