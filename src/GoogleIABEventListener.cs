/*
 * Turns Google Play billing callbacks into saved game state. It subscribes handlers to the static
 * GoogleIABManager events while enabled, and on inventory and purchase results it writes ownership
 * flags and item counts through PlayerPrefsX. The inventory handler restores non-consumable
 * ownership and sends owned consumables to GoogleIAB.consumeProducts. The purchase handler grants
 * the bought product, records an analytics event, saves, and notifies onPurchaseEventReceiver
 * objects in the scene. Product IDs are matched against lowercased literals, so store IDs must be
 * the all-lowercase forms. Six of the other seven handlers have empty bodies.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoogleIABEventListener : MonoBehaviour
{
	/// <summary>
	/// The events are static, so each subscription holds a reference to this component; every +=
	/// here is matched by a -= in OnDisable so that callbacks stop reaching a disabled or destroyed
	/// listener.
	/// </summary>
	void OnEnable()
	{
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	
	
	/// <summary>
	/// Mirrors OnEnable one for one. A handler added there but not removed here would keep firing
	/// after the component is disabled, and enabling again would add it a second time, so it would
	/// run twice per event.
	/// </summary>
	void OnDisable()
	{
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}
	
	
	/// <summary>
	/// This handler and the other empty ones receive their events but change no state.
	/// </summary>
	void billingSupportedEvent()
	{
	}
	
	
	void billingNotSupportedEvent( string error )
	{
	}
	
	
	/// <summary>
	/// Restores state from the store's list of owned purchases. Running it again is harmless for
	/// the non-consumable flags, because each one is only ever set to true.
	/// </summary>
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		// The SKU list is stored even when no purchases come back, so AppManager gets product
		// details for users who own nothing.
		AppManager.instance.googleSkus = skus;
		// With zero purchases, nothing is written, saved or consumed.
		if(purchases.Count > 0)
        {
            foreach (GooglePurchase purchase in purchases)
                {
                        // The checks are independent ifs, but each compares against a different
                        // literal, so at most one matches a given purchase. Every literal is
                        // lowercased before the comparison, e.g. "IAP_EliteMelee" becomes
                        // "iap_elitemelee", so a purchase ID containing uppercase letters matches
                        // none of them.
                        if (purchase.productId == "IAP_EliteMelee".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsEliteMelee", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);
                        }
                        if (purchase.productId == "IAP_EliteHandgun".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsEliteHandgun", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);
                        }
                        if (purchase.productId == "IAP_EliteCrossbow".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsEliteCrossbow", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);
                        }
                        if (purchase.productId == "IAP_EliteShotgun".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsEliteShotgun", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);
                        }
                        if (purchase.productId == "IAP_EliteFlamethrower".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsEliteFlamethrower", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);
                        }
                        if (purchase.productId == "IAP_EliteRifle".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsEliteRifle", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);
                        }
                        if (purchase.productId == "IAP_EliteShockRifle".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsEliteShockRifle", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);
                        }
                        if (purchase.productId == "IAP_EliteGrenadeLauncher".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsEliteGrenadeLauncher", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);
                        }
                        if (purchase.productId == "IAP_EliteMachineGun".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsEliteMachineGun", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);
                        }

                        if (purchase.productId == "IAP_BoosterDamage".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsBoosterDamage", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);
                        }
                        if (purchase.productId == "IAP_BoosterHealth".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsBoosterHealth", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);

                        }
                        if (purchase.productId == "IAP_BoosterCoins".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsBoosterCoins", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);
                        }
                        if (purchase.productId == "IAP_BoosterArmor".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsBoosterArmor", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);
                        }
                        if (purchase.productId == "IAP_BoosterRage".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsBoosterRage", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);
                        }
                        if (purchase.productId == "IAP_AllBoosters".ToLower())
                        {
                            PlayerPrefsX.SetBool("OwnsAllBoosters", true);
                            PlayerPrefsX.SetBool("HasPurchasedSomething", true);
                        }
                }
            // One save after the loop persists all the flags set above together, rather than
            // saving once per item.
            PlayerPrefsX.Save();
            // The second pass collects consumable products that are still owned in the inventory.
            List<string> consumables = new List<string>();
            foreach (GooglePurchase purchase in purchases)
            {
                // Fifteen product IDs count as consumable: the six single traps and mob-stoppers,
                // the two packs, IAP_RekillerRevolution and the six gem packs. Each one is
                // consumed here; within this listener, the counts and gems they carry are added
                // only in purchaseSucceededEvent.
                if (purchase.productId == "IAP_ProximityMines".ToLower() || purchase.productId == "IAP_TarPuddles".ToLower() || purchase.productId == "IAP_ZombieTraps".ToLower() || purchase.productId == "IAP_FireRains".ToLower() || purchase.productId == "IAP_Nukes".ToLower() || purchase.productId == "IAP_FlashBangs".ToLower() || purchase.productId == "IAP_TrapPack".ToLower() || purchase.productId == "IAP_MobStopperPack".ToLower() || purchase.productId == "IAP_RekillerRevolution".ToLower() || purchase.productId == "IAP_GemPack1".ToLower() || purchase.productId == "IAP_GemPack2".ToLower() || purchase.productId == "IAP_GemPack3".ToLower() || purchase.productId == "IAP_GemPack4".ToLower() || purchase.productId == "IAP_GemPack5".ToLower() || purchase.productId == "IAP_GemPack6".ToLower())
                {
                    consumables.Add(purchase.productId);
                }
            }
            // Skips the consume call when no consumables are owned, so an empty array is never
            // passed.
            if (consumables.Count > 0)
            {
                GoogleIAB.consumeProducts(consumables.ToArray());
            }
		}
	}
	
	
	void queryInventoryFailedEvent( string error )
	{
	}
	
	
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
	}
	
	
	/// <summary>
	/// Grants one completed purchase. Each ID matches at most one branch. An ID that matches none
	/// still reaches the analytics event, the HasPurchasedSomething flag, the save, the sound, the
	/// broadcast and the alert below.
	/// </summary>
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
        // When AppManager reports isIAPVulnerable, the purchase is logged to analytics and an
        // alert is shown, and nothing is granted or saved.
        if (AppManager.instance.isIAPVulnerable == true)
        {
            GA.API.Design.NewEvent("FreedomIAPMade");
            EtceteraAndroid.showAlert("Error!", "Freedom Error! No items given! To fix, uninstall freedom and try purchase again!", "OK");
        }
        else
        {
            // Elite weapons set a permanent ownership flag. elitePurchase is called only when a
            // GameManager instance exists; without one, only the flag is set.
            if (purchase.productId == "IAP_EliteMelee".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsEliteMelee", true);
                if (GameManager.instance)
                {
                    GameManager.instance.elitePurchase();
                }
            }
            if (purchase.productId == "IAP_EliteHandgun".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsEliteHandgun", true);
                if (GameManager.instance)
                {
                    GameManager.instance.elitePurchase();
                }
            }
            if (purchase.productId == "IAP_EliteCrossbow".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsEliteCrossbow", true);
                if (GameManager.instance)
                {
                    GameManager.instance.elitePurchase();
                }
            }
            if (purchase.productId == "IAP_EliteShotgun".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsEliteShotgun", true);
                if (GameManager.instance)
                {
                    GameManager.instance.elitePurchase();
                }
            }
            if (purchase.productId == "IAP_EliteFlamethrower".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsEliteFlamethrower", true);
                if (GameManager.instance)
                {
                    GameManager.instance.elitePurchase();
                }
            }
            if (purchase.productId == "IAP_EliteRifle".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsEliteRifle", true);
                if (GameManager.instance)
                {
                    GameManager.instance.elitePurchase();
                }
            }
            if (purchase.productId == "IAP_EliteShockRifle".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsEliteShockRifle", true);
                if (GameManager.instance)
                {
                    GameManager.instance.elitePurchase();
                }
            }
            if (purchase.productId == "IAP_EliteGrenadeLauncher".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsEliteGrenadeLauncher", true);
                if (GameManager.instance)
                {
                    GameManager.instance.elitePurchase();
                }
            }
            if (purchase.productId == "IAP_EliteMachineGun".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsEliteMachineGun", true);
                if (GameManager.instance)
                {
                    GameManager.instance.elitePurchase();
                }
            }
            // Boosters only set their ownership flag and call nothing else.
            if (purchase.productId == "IAP_BoosterDamage".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsBoosterDamage", true);
            }
            if (purchase.productId == "IAP_BoosterHealth".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsBoosterHealth", true);

            }
            if (purchase.productId == "IAP_BoosterCoins".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsBoosterCoins", true);
            }
            if (purchase.productId == "IAP_BoosterArmor".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsBoosterArmor", true);
            }
            if (purchase.productId == "IAP_BoosterRage".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsBoosterRage", true);
            }
            if (purchase.productId == "IAP_AllBoosters".ToLower())
            {
                PlayerPrefsX.SetBool("OwnsAllBoosters", true);
            }
            // Consumables add to the stored count instead of overwriting it, e.g. with
            // NumProximityMines at 3, buying IAP_ProximityMines leaves 8.
            if (purchase.productId == "IAP_ProximityMines".ToLower())
            {
                PlayerPrefsX.SetInt("NumProximityMines", PlayerPrefsX.GetInt("NumProximityMines") + 5);
            }
            if (purchase.productId == "IAP_TarPuddles".ToLower())
            {
                PlayerPrefsX.SetInt("NumTarPuddles", PlayerPrefsX.GetInt("NumTarPuddles") + 5);
            }
            // Zombie traps come ten per purchase, while the other single consumables give five.
            if (purchase.productId == "IAP_ZombieTraps".ToLower())
            {
                PlayerPrefsX.SetInt("NumZombieTraps", PlayerPrefsX.GetInt("NumZombieTraps") + 10);
            }
            if (purchase.productId == "IAP_FlashBangs".ToLower())
            {
                PlayerPrefsX.SetInt("NumFlashBangs", PlayerPrefsX.GetInt("NumFlashBangs") + 5);
            }
            if (purchase.productId == "IAP_FireRains".ToLower())
            {
                PlayerPrefsX.SetInt("NumFireRains", PlayerPrefsX.GetInt("NumFireRains") + 5);
            }
            if (purchase.productId == "IAP_Nukes".ToLower())
            {
                PlayerPrefsX.SetInt("NumNukes", PlayerPrefsX.GetInt("NumNukes") + 5);
            }
            // Packs add to several counts at once. TrapPack gives 15 of each trap type, e.g. 8
            // mines become 23.
            if (purchase.productId == "IAP_TrapPack".ToLower())
            {
                PlayerPrefsX.SetInt("NumProximityMines", PlayerPrefsX.GetInt("NumProximityMines") + 15);
                PlayerPrefsX.SetInt("NumTarPuddles", PlayerPrefsX.GetInt("NumTarPuddles") + 15);
                PlayerPrefsX.SetInt("NumZombieTraps", PlayerPrefsX.GetInt("NumZombieTraps") + 15);
            }
            // Same pattern for the three mob-stopper items, at 10 each.
            if (purchase.productId == "IAP_MobStopperPack".ToLower())
            {
                PlayerPrefsX.SetInt("NumFlashBangs", PlayerPrefsX.GetInt("NumFlashBangs") + 10);
                PlayerPrefsX.SetInt("NumFireRains", PlayerPrefsX.GetInt("NumFireRains") + 10);
                PlayerPrefsX.SetInt("NumNukes", PlayerPrefsX.GetInt("NumNukes") + 10);
            }
            // Adds 25 to all six consumable counts and also sets every booster flag plus
            // OwnsAllBoosters, e.g. NumNukes at 2 becomes 27.
            if (purchase.productId == "IAP_RekillerRevolution".ToLower())
            {
                PlayerPrefsX.SetInt("NumProximityMines", PlayerPrefsX.GetInt("NumProximityMines") + 25);
                PlayerPrefsX.SetInt("NumTarPuddles", PlayerPrefsX.GetInt("NumTarPuddles") + 25);
                PlayerPrefsX.SetInt("NumZombieTraps", PlayerPrefsX.GetInt("NumZombieTraps") + 25);
                PlayerPrefsX.SetInt("NumFlashBangs", PlayerPrefsX.GetInt("NumFlashBangs") + 25);
                PlayerPrefsX.SetInt("NumFireRains", PlayerPrefsX.GetInt("NumFireRains") + 25);
                PlayerPrefsX.SetInt("NumNukes", PlayerPrefsX.GetInt("NumNukes") + 25);
                PlayerPrefsX.SetBool("OwnsBoosterDamage", true);
                PlayerPrefsX.SetBool("OwnsBoosterHealth", true);
                PlayerPrefsX.SetBool("OwnsBoosterCoins", true);
                PlayerPrefsX.SetBool("OwnsBoosterArmor", true);
                PlayerPrefsX.SetBool("OwnsBoosterRage", true);
                PlayerPrefsX.SetBool("OwnsAllBoosters", true);

            }
            // Gem packs go through AppManager.awardGems rather than PlayerPrefsX. Amounts rise
            // from 200 for pack 1 to 15000 for pack 6.
            if (purchase.productId == "IAP_GemPack1".ToLower())
            {
                AppManager.instance.awardGems(200);
            }
            if (purchase.productId == "IAP_GemPack2".ToLower())
            {
                AppManager.instance.awardGems(550);
            }
            if (purchase.productId == "IAP_GemPack3".ToLower())
            {
                AppManager.instance.awardGems(1150);
            }
            if (purchase.productId == "IAP_GemPack4".ToLower())
            {
                AppManager.instance.awardGems(3000);
            }
            if (purchase.productId == "IAP_GemPack5".ToLower())
            {
                AppManager.instance.awardGems(6500);
            }
            if (purchase.productId == "IAP_GemPack6".ToLower())
            {
                AppManager.instance.awardGems(15000);
            }
            // The event name embeds the lowercase product ID, e.g. "Buy:iap_gempack1".
            GA.API.Design.NewEvent("Buy:" + purchase.productId);
            PlayerPrefsX.SetBool("HasPurchasedSomething", true);

            // Persists every change above in a single save before the sound, broadcast and alert
            // run.
            PlayerPrefsX.Save();
            AudioController.Play("cashRegister");
            // Finds each active onPurchaseEventReceiver in the loaded scenes. FindObjectsOfType
            // skips inactive objects, so those do not receive this notification.
            onPurchaseEventReceiver[] purchaseReceivers = (onPurchaseEventReceiver[])GameObject.FindObjectsOfType(typeof(onPurchaseEventReceiver));
            foreach (onPurchaseEventReceiver item in purchaseReceivers)
            {
                // BroadcastMessage calls onPurchaseEvent on every component of this object and its
                // children. DontRequireReceiver stops it from logging an error when none of them
                // define the method.
                item.BroadcastMessage("onPurchaseEvent", SendMessageOptions.DontRequireReceiver);
            }
            // Shown on every granted purchase, whatever the product.
            EtceteraAndroid.showAlert("You have new stuff!", "Your new item(s) will be available when you return to the game.", "OK");
        }
	}
	
	
	/// <summary>
	/// Only failures with a non-null message are handled; a null error is ignored.
	/// </summary>
	void purchaseFailedEvent( string error )
	{
		if(error != null)
        {
		    // Any error text containing the character 7 anywhere shows the already-owned alert,
		    // e.g. a message containing "17" also matches. Other failures show nothing.
		    if(error.Contains("7"))
            {
                EtceteraAndroid.showAlert("Unable to purchase again!", "You already own this item and don't have to purchase it again!", "OK"); 
            }
       }
    }
	
	
	/// <summary>
	/// Consume results are not acted on, so the consume call in the inventory path changes no
	/// further state here.
	/// </summary>
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
	}
	
	
	void consumePurchaseFailedEvent( string error )
	{
	}
	
}
