// Part of the player: scene "Loader", the first one a phone loads. It holds the managers that live
// across scenes and the loader screen that GameLoader fills before moving on to "Bridge".
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    static class LoaderScene
    {
        public static void Build()
        {
            new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
            new GameObject("ResourceManager").AddComponent<ResourceManager>();
            new GameObject("AdManager").AddComponent<AdManager>();
            new GameObject("PurchaseManager").AddComponent<PurchaseManager>();

            GameObject canvas = Ui.Canvas("Canvas");
            var loader = canvas.AddComponent<GameLoader>();
            loader.LoaderScreen = Ui.Image(canvas, "LoaderScreen").gameObject;
            loader.Title = Ui.Text(canvas, "Title");
            loader.Procent = Ui.Text(canvas, "Procent");
            loader.progressBar = Ui.Image(canvas, "ProgressBar", Art.Sprite("progress"));
            loader.progressBar.type = Image.Type.Filled;
            loader.progressBar.fillAmount = 0f;
            loader.version = Ui.Text(canvas, "Version");
            loader.infoPanel = Object.Instantiate(Common.ConfirmationPanel(), canvas.transform, false);
            loader.infoPanel.SetActive(false);
        }
    }
}
