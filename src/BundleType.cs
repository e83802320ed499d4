using System;

/// <summary>
/// One asset bundle of assets.json. A struct: ResourceManager writes changed copies back by index.
/// </summary>
[Serializable]
public struct BundleType
{
    public string Name;
    /// <summary>
    /// MD5 of the compressed file, lower-case hex.
    /// </summary>
    public string Hash;
    /// <summary>
    /// "" for every quality, or "sd" / "hd".
    /// </summary>
    public string Variant;
    public int Version;
    public bool Downloaded;
}
