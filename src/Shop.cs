/*
 * Turns store purchase results from PurchaseManager's static events into game effects and
 * confirmation dialogs. A consumable purchase credits crystals, saves, refreshes the balance label
 * and logs to the journal. A non-consumable purchase grants premium, while a failure or security
 * exception only shows a localized message. Handlers are attached in Start and detached in
 * OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class Shop : MonoBehaviour {
	#region Monobehaveor methods

    private MainMenuController MMC;

    [Header("Текст с балансом кристаллов")]
    public Text textBalanceUpdater;
    // Use this for initialization
    void Start() {
        // MainMenuController must be on the same GameObject; every handler uses it to open the
        // confirmation window.
        MMC = GetComponent<MainMenuController>();

        // The events are static, so they keep references to these handlers until OnDestroy removes
        // them.
        PurchaseManager.OnPurchaseConsumable += onConsumablePurchase;

        PurchaseManager.OnPurchaseNonConsumable += onNonConsumablePurchase;

        PurchaseManager.PurchaseFailed += onPurchaseFailed;

        PurchaseManager.OnPurchaseSecurityException += onException;
    }

    void OnDestroy() {
        PurchaseManager.OnPurchaseConsumable -= onConsumablePurchase;
        PurchaseManager.OnPurchaseNonConsumable -= onNonConsumablePurchase;
        PurchaseManager.PurchaseFailed -= onPurchaseFailed;
        PurchaseManager.OnPurchaseSecurityException -= onException;
    }

    private void onConsumablePurchase(PurchaseEventArgs args) {
        int addintingBalance = 0;
        Debug.Log("ETO id PRODUCTA ----> " + args.purchasedProduct.definition.id);
        try {
            // The crystal amount comes from the product's localized description. Text such as
            // "500" credits 500, while non-numeric text falls to the catch and credits 0, though
            // the save and confirmation still happen.
            addintingBalance = Int32.Parse(args.purchasedProduct.metadata.localizedDescription);
        }
        catch {
            addintingBalance = 0;
        }
        // Only these four product IDs play the buy sound; any other ID still gets its balance
        // change.
        switch (args.purchasedProduct.definition.id) {
            case "crystal_pack_00":
                SoundControl.Instance.PlayUISounds(SoundsType.ShopBuy);
            break;
            case "crystal_pack_1":
                SoundControl.Instance.PlayUISounds(SoundsType.ShopBuy);
            break;
            case "crystal_pack_2":
                SoundControl.Instance.PlayUISounds(SoundsType.ShopBuy);
            break;
            case "crystal_pack_3":
                SoundControl.Instance.PlayUISounds(SoundsType.ShopBuy);
            break;
        }
        PlayerController.Instance.ReturnBalanceChange(addintingBalance);
        PlayerController.Instance.TryToSave();
        // Reads the balance back after the change so the label shows the stored value.
        textBalanceUpdater.text = PlayerController.Instance.localPlayer.Balance.ToString();

        ConfirmationPanelScript confirmation = MMC.CallConfirmationWindow();
        // The shared confirmation window is reused for info messages, so its ad button is hidden
        // first; -1 is passed through to infoInit unchanged.
        confirmation.ShowAd.gameObject.active = false;
        confirmation.infoInit(
            string.Format(LocalizationManager.instance.GetLocalizedValue("RealBuyPassed"), args.purchasedProduct.metadata.localizedTitle, args.purchasedProduct.metadata.localizedPriceString), -1);

        //Add to journal
        PlayerController.Instance.JournalInfoScript.AddJournalInfo("crystalsBought", new string[] {addintingBalance.ToString()});
    }

    private void onNonConsumablePurchase(PurchaseEventArgs args) {

        ProductButton ProductToRevise = new ProductButton();
        ProductToRevise.isPremium();

        SoundControl.Instance.PlayUISounds(SoundsType.ShopBuy);
        PlayerController.Instance.TryToSave();

        ConfirmationPanelScript confirmation = MMC.CallConfirmationWindow();
        confirmation.ShowAd.gameObject.active = false;
        confirmation.infoInit(
            string.Format(LocalizationManager.instance.GetLocalizedValue("RealBuyPassed"), args.purchasedProduct.metadata.localizedTitle, args.purchasedProduct.metadata.localizedPriceString), -1);

        //Add to journal
        PlayerController.Instance.JournalInfoScript.AddJournalInfo("premiumBought", null);
    }

    private void onPurchaseFailed(Product product, PurchaseFailureReason pfr) {
        ConfirmationPanelScript confirmation = MMC.CallConfirmationWindow();
        confirmation.ShowAd.gameObject.active = false;
        confirmation.infoInit(
            string.Format(LocalizationManager.instance.GetLocalizedValue("PurchseFailed"), LocalizationManager.instance.GetLocalizedValue(product.definition.id)), -1);
    }

    private void onException(PurchaseEventArgs args) {
        ConfirmationPanelScript confirmation = MMC.CallConfirmationWindow();
        confirmation.ShowAd.gameObject.active = false;
        confirmation.infoInit(
            string.Format(LocalizationManager.instance.GetLocalizedValue("YouAreFckingCheaterOrJustBadLuck"), 
                LocalizationManager.instance.GetLocalizedValue(args.purchasedProduct.metadata.localizedTitle)), -1);
    }

    /// <summary>
    /// Asks Apple's store extension to restore earlier transactions; the result callback ignores
    /// the outcome.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
        });
    }

    #endregion
}
