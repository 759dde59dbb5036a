using UnityEngine;

// On a store item: a tap asks Google Play to buy its product.
public class PurchaseButton : MonoBehaviour
{
	public string productId;

	private void OnClick()
	{
		// productId must match a product defined for the app on Google Play.
		GoogleIAB.purchaseProduct(productId);
	}
}
