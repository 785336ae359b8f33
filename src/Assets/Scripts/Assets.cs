/*
 * Resolves a path string to an asset and reports it through a success callback. A path containing
 * the [AssetBundle] marker is split into bundle and asset names and loaded asynchronously through
 * AssetBundleLoader. Any other path is loaded synchronously from Resources, so its callback runs
 * before Load returns. In both cases a bracketed number selects one element from all objects
 * stored under that name.
 */
using System;
using AssetBundles;
using System.Text.RegularExpressions;

using UnityEngine;

namespace Oblarel
{
	public class Assets : MonoBehaviour
	{
		public static void Load<T>(string _path, Action<T> _onSuccess, Action<string> _onError) where T : UnityEngine.Object
		{
            // A null or empty path only logs a warning; neither callback is invoked.
            if (string.IsNullOrEmpty(_path))
            {
                Debug.LogWarning("[Assets] Specified path is empty.");
            }
            else
            {
                if (_path.Contains("[AssetBundle]"))
                {
                    _path = _path.Replace("[AssetBundle]", string.Empty);
                    // The rest must be exactly bundle/asset: "[AssetBundle]ui/icons[3]" becomes
                    // "ui/icons[3]" and splits into "ui" and "icons[3]", while a deeper path gives
                    // three tokens and returns without calling either callback.
                    string[] _token = _path.Split('/');
                    if (_token.Length != 2)
                    {
                        Debug.LogError("Arguments length must be 2!");
                        return;
                    }
                    string _assetBundle = _token[0];
                    string _asset = _token[1];

                    // The non-greedy pattern takes the first bracketed group; in "icons[3]" it
                    // matches "[3]", leaving the asset name "icons".
                    System.Text.RegularExpressions.Match _match = Regex.Match(_asset, @"\[(.*?)\]");
                    if (_match.Success)
                    {
                        _asset = _asset.Replace(_match.Value, string.Empty);

                        AssetBundleLoader.Instance.LoadAll<T>(_assetBundle, _asset,
                            delegate (T[] _assets)
                            {
                                // Stripping the brackets turns "[3]" into "3"; this parse runs
                                // only after the bundle has loaded, inside the callback.
                                int _index = int.Parse(_match.Value.Substring(1, _match.Value.Length - 2));
                                if (_onSuccess != null)
                                    _onSuccess(_assets[_index]);
                            },
                            delegate (string _error)
                            {
                                if (_onError != null)
                                    _onError(_error);
                            }
                        );
                    }
                    else
                    {
                        AssetBundleLoader.Instance.Load<T>(_assetBundle, _asset,
                            delegate (T _loadedAsset)
                            {
                                if (_onSuccess != null)
                                    _onSuccess(_loadedAsset);
                            },
                            delegate (string _error)
                            {
                                if (_onError != null)
                                    _onError(_error);
                            }
                        );
                    }
                }
                else
                {
                    T _asset;

                    System.Text.RegularExpressions.Match _match = Regex.Match(_path, @"\[(.*?)\]");
                    if (_match.Success)
                    {
                        _path = _path.Replace(_match.Value, string.Empty);

                        // In this branch the index is parsed before loading and must lie within
                        // the array Resources.LoadAll returns for the path.
                        int _index = int.Parse(_match.Value.Substring(1, _match.Value.Length - 2));
                        _asset = Resources.LoadAll<T>(_path)[_index];
                    }
                    else
                    {
                        // The callback receives whatever Resources.Load returns, including null
                        // when nothing is found at the path.
                        _asset = Resources.Load<T>(_path);
                    }
                    if (_onSuccess != null)
                        _onSuccess(_asset);
                }
            }
		}
	}
}
