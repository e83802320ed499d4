// Part of the player: the wear items (BaseWear prefabs) that PlayerController loads from Resources
// "Wear" for the wardrobe. Each of the eleven slots has three items; the six slots that can't be
// emptied (body, ear, horn, eyelids, eyes, mouth) have a free standard item, worn by a new profile.
using UnityEngine;

namespace Example
{
    static partial class Scenes
    {
        /// <summary>The items of each slot, in WearType order: name, price (0 and standard for the free one).</summary>
        static readonly string[][] wearNames =
        {
            new[] { "cap", "helmet", "crown" },                 // Hat
            new[] { "sweater", "spikes", "armor" },             // Torso
            new[] { "sneakers", "boots", "skates" },            // Boots
            new[] { "body_green", "body_blue", "body_red" },    // Body
            new[] { "ears_round", "ears_long", "ears_bat" },    // Ear
            new[] { "horns_small", "horns_ram", "horns_deer" }, // Horn
            new[] { "lids_grey", "lids_violet", "lids_gold" },  // Eyelids
            new[] { "eyes_round", "eyes_sly", "eyes_three" },   // Eyes
            new[] { "mouth_smile", "mouth_fangs", "mouth_beak" }, // Mouth
            new[] { "glasses", "pipe", "medal" },               // Accessories
            new[] { "scarf", "tie", "chain" },                  // Neck
        };

        static readonly int[] wearPrices = { 150, 300, 600 };

        static partial void RegisterWear()
        {
            for (int slot = 0; slot < wearNames.Length; slot++)
            {
                var type = (WearType)(1 << slot);
                bool mandatory = type == WearType.Body || type == WearType.Ear || type == WearType.Horn
                    || type == WearType.Eyelids || type == WearType.Eyes || type == WearType.Mouth;
                for (int k = 0; k < wearNames[slot].Length; k++)
                {
                    string name = wearNames[slot][k];
                    int id = (slot + 1) * 10 + k + 1;
                    bool standard = mandatory && k == 0;
                    int price = standard ? 0 : wearPrices[k];
                    Engine.RegisterPrefab("Wear/" + name, () =>
                    {
                        var go = new GameObject(name);
                        var wear = go.AddComponent<BaseWear>();
                        wear.wearID = id;
                        wear.wearIcon = Art.Sprite("wear_" + name);
                        wear.price = price;
                        wear.typeOfWear = type;
                        wear.standard = standard;
                        return go;
                    });
                }
            }
        }
    }
}
