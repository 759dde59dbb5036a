// Stand-in for the HealthBar asset's HealthBar (with the game's colour): holds the bar's values (values[0] is the health
// fraction) and colour; nothing is drawn.
using UnityEngine;

public class HealthBar : MonoBehaviour
{
	public float[] values = { 1f };
	public Color color = Color.green;
}
