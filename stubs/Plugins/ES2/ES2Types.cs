// Stand-in for Easy Save 2: the game only writes `using ES2Types;` (GameManager.UpgradePanelAndPlacing.cs) and saves through PlayerPrefsX, so this empty
// class only makes the namespace exist.
namespace ES2Types
{
	public static class ES2TypesNamespace
	{
	}
}
