/*
 * Serializable holder of an asset server URL and its bundle entries.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class BundlesInfo //для скачки бандлов
{
  public string AssetServerUrl;
  public List<BundleType> bundles = new List<BundleType>();
}
