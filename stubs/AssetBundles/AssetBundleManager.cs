// Stand-in for Unity's AssetBundleManager sample (namespace AssetBundles): headless, nothing is downloaded. A bundle is
// "loaded" at once, a load operation is done at once (yieldable), and assets are blank art as the stand-in's Resources gives.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public LoadedAssetBundle(AssetBundle assetBundle) { m_AssetBundle = assetBundle; }
    }

    public class AssetBundleLoadAssetOperation : IEnumerator
    {
        readonly AssetBundle _bundle;
        readonly string _assetName;
        internal AssetBundleLoadAssetOperation(AssetBundle bundle, string assetName) { _bundle = bundle; _assetName = assetName; }
        public T GetAsset<T>() where T : UnityEngine.Object => _bundle.LoadAsset<T>(_assetName);
        public object Current => null;
        public bool MoveNext() => false;
        public void Reset() { }
    }

    public class AssetBundleManager : MonoBehaviour
    {
        static readonly Dictionary<string, LoadedAssetBundle> s_Loaded = new Dictionary<string, LoadedAssetBundle>();

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            if (!s_Loaded.TryGetValue(assetBundleName, out var loaded))
                s_Loaded[assetBundleName] = loaded = new LoadedAssetBundle(new AssetBundle { name = assetBundleName });
            return new AssetBundleLoadAssetOperation(loaded.m_AssetBundle, assetName);
        }

        // null (and no error) while the bundle is not loaded, as in the sample.
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            error = null;
            s_Loaded.TryGetValue(assetBundleName, out var loaded);
            return loaded;
        }
    }
}
