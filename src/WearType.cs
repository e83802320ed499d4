/// <summary>
/// Wear slots as bits: SmokConstructor shows the type 2^buttonID and puts them in wearParts 0 to 10
/// in this order.
/// </summary>
[System.Flags]
public enum WearType
{
    Hat = 1,
    Torso = 2,
    Boots = 4,
    Body = 8,
    Ear = 16,
    Horn = 32,
    Eyelids = 64,
    Eyes = 128,
    Mouth = 256,
    Accessories = 512,
    Neck = 1024
}
