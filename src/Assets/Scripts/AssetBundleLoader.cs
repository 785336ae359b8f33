/*
 * Loads assets out of asset bundles asynchronously and returns them only through caller callbacks.
 * Each Load or LoadAll call starts a coroutine on the lazily created singleton. That coroutine
 * asks AssetBundleManager for the asset, waits for the operation, then fetches the loaded bundle.
 * On success it passes the bundle to a delegate that pulls the typed asset, or all its sub-assets,
 * out by name. On error it passes the message to a delegate that logs it and forwards it.
 */
using System;
using AssetBundles;

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AssetBundles
{
    public class AssetBundleLoader : MonoBehaviour
    {
        private static AssetBundleLoader _instance;

        public AssetBundleLoader() { }

        public static AssetBundleLoader Instance
        {
            get
            {
                // Builds a host GameObject on first access so the coroutines have a MonoBehaviour
                // to run on without one being placed in a scene; later reads return the same
                // component.
                if (_instance == null)
                {
                    GameObject _go = new GameObject("AssetBundleLoader (Singleton)");
                    _instance = _go.AddComponent<AssetBundleLoader>();
                }

                return _instance;
            }
        }

        public void LoadAll<T>(string _assetBundleName, string _assetName, Action<T[]> _onSuccess, Action<string> _onError) where T : UnityEngine.Object
        {
            StartCoroutine
            (
                LoadAssetBundleAsync
                (
                    _assetBundleName, _assetName,
                    delegate (AssetBundle _assetBundle) 
                    {
                        // Returns every object of type T stored under _assetName, sub-assets
                        // included, which Assets.Load then picks from by index.
                        T[] _assets = _assetBundle.LoadAssetWithSubAssets<T>(_assetName);
                        if (_onSuccess != null)
                            _onSuccess(_assets);
                    },
                    delegate (string _error)
                    {
                        Debug.Log(_error);
                        if (_onError != null)
                            _onError(_error);
                    }
                )
            );
        }

        public void LoadAll(string _assetBundleName, string _assetName, Action<UnityEngine.Object[]> _onSuccess, Action<string> _onError)
        {
            LoadAll<UnityEngine.Object>(_assetBundleName, _assetName, _onSuccess, _onError);
        }

        public void Load<T>(string _assetBundleName, string _assetName, Action<T> _onSuccess, Action<string> _onError) where T : UnityEngine.Object
        {
            StartCoroutine
            (
                LoadAssetBundleAsync
                (
                    _assetBundleName, _assetName,
                    delegate (AssetBundle _assetBundle)
                    {
                        T _asset = _assetBundle.LoadAsset<T>(_assetName);
                        if (_onSuccess != null)
                            _onSuccess(_asset);
                    },
                    delegate (string _error)
                    {
                        Debug.Log(_error);
                        if (_onError != null)
                            _onError(_error);
                    }
                )
            );
        }

        public void Load(string _assetBundleName, string _assetName, Action<UnityEngine.Object> _onSuccess, Action<string> _onError)
        {
            Load<UnityEngine.Object>(_assetBundleName, _assetName, _onSuccess, _onError);
        }

        IEnumerator LoadAssetBundleAsync(string _assetBundleName, string _assetName, Action<AssetBundle> _onSuccess, Action<string> _onError)
        {
            float _startTime = Time.realtimeSinceStartup;

            // The operation asks for a plain UnityEngine.Object; that asset feeds only the timing
            // log below, and the typed load happens afterwards in the success delegate.
            AssetBundleLoadAssetOperation _request = AssetBundleManager.LoadAssetAsync(_assetBundleName, _assetName, typeof(UnityEngine.Object));
            // A null operation ends the coroutine at once, so neither callback runs and the caller
            // is never notified.
            if (_request == null)
                yield break;
            yield return StartCoroutine(_request);

            UnityEngine.Object _asset = _request.GetAsset<UnityEngine.Object>();

            string _error;
            // A null error string is the success signal; only then is the bundle handed on.
            LoadedAssetBundle _loadedAssetBundle = AssetBundleManager.GetLoadedAssetBundle(_assetBundleName, out _error);
            if (_error == null)
                _onSuccess(_loadedAssetBundle.m_AssetBundle);
            else
                _onError(_error);

            // realtimeSinceStartup ignores Time.timeScale, so the logged duration is wall-clock
            // time even while the game is paused.
            float _elapsedTime = Time.realtimeSinceStartup - _startTime;
            Debug.Log(_assetName + (_asset == null ? " was not" : " was") + " loaded successfully in " + _elapsedTime + " seconds");
        }
    }
}
