// Part of the player: the Bridge's Market window. Shop sits on the menu canvas (with
// MainMenuController, whose confirmation windows it calls) and keeps the top bar's balance up to
// date; each store product has a ProductButton line (name, price, description) whose Buy button
// asks MainMenuController.ConfirmBuyFromStore: the confirmation window (ShopInit) hands the product
// to the store when accepted.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    static partial class BridgeScene
    {
        static readonly string[] productIds = { "crystal_pack_00", "crystal_pack_1", "crystal_pack_2", "crystal_pack_3", "remove_ads" };

        static partial void BuildMarketWindow(Bridge b)
        {
            var shop = b.canvas.AddComponent<Shop>();
            shop.textBalanceUpdater = b.canvas.transform.Find("TopBar/Balance").GetComponent<Text>();

            GameObject products = Ui.Panel(b.windows[4], "Products");
            foreach (string id in productIds)
            {
                GameObject line = Ui.Make(id, products, typeof(Image));
                line.GetComponent<Image>().sprite = Art.Sprite("product_" + id);
                var product = line.AddComponent<ProductButton>();
                SetField(product, "MM", b.menu);
                SetField(product, "ID", id);
                SetField(product, "Name", Ui.Text(line, "Name"));
                SetField(product, "Price", Ui.Text(line, "Price"));
                SetField(product, "Description", Ui.Text(line, "Description"));
                Ui.Button(line, "Buy", "marketBuy").On(b.menu, "PlayUISound", 0).On(b.menu, "ConfirmBuyFromStore", id);
            }
        }
    }
}
