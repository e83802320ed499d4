/*
 * A store button bound to one purchase ID: it fills name, price and description from the purchase
 * manager's product and localization, refreshes them when the language changes, and either buys
 * the product or reports it as already owned. The remove_ads button removes itself once the player
 * is premium.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class ProductButton : MonoBehaviour
{
    [SerializeField]
    private MainMenuController MM;

    private PurchaseManager PM;

    [SerializeField]
    private Text Name, Price, Description;

    [SerializeField]
    private string ID;

    private Product p; //Can't be serialized

    private void Awake()
    {
        // Start is subscribed so the texts refresh on each language change; OnDestroy removes the
        // handler.
        LocalizationManager.OnLanguageChanged += Start;
    }

    private void Start()
    {
        PM = PurchaseManager.Instance;
        p = PM.GetProduct(ID);
        Name.text = LocalizationManager.instance.GetLocalizedValue(p.definition.id);
        Price.text = p.metadata.localizedPriceString;
        // The description text "local" marks a product whose description comes from the
        // localization key ID plus _description.
        if (p.metadata.localizedDescription.Equals("local"))
        {
            Description.text = LocalizationManager.instance.GetLocalizedValue(p.definition.id + "_description");
        }
        else
        {
            Description.text = p.metadata.localizedDescription + " " + LocalizationManager.instance.GetLocalizedValue("crystals");
        }
        if (ID == "remove_ads")
        {
            if (PlayerController.Instance.premium)
            {
                Destroy(this.gameObject);
            }
        }
    }

    private void FixedUpdate()
    {
        // Checked every physics step so the button disappears soon after premium status is
        // granted.
        isPremium();
    }

    public void isPremium()
    {
        if (ID == "remove_ads")
        {
            if (PlayerController.Instance.premium)
            {
                Destroy(this.gameObject);
            }
        }
    }

    public void AskForPurchaise()
    {
        if (PM.CheckBuyState(ID))
        {
            ConfirmationPanelScript CBS = MM.CallConfirmationWindow();
            CBS.ShowAd.gameObject.SetActive(false);
            CBS.infoInit(String.Format(LocalizationManager.instance.GetLocalizedValue("alreadyHaveNCProduct"), ID), -1);
        }
        else
        {
            PM.BuyProductID(ID);
        }
    }

    public void Purchase()
    {
    }

    private void OnDestroy()
    {
        LocalizationManager.OnLanguageChanged -= Start;
    }
}
