/*
 * Loads Unity asset bundles from a local Documents folder, from a URL, or through Unity's
 * versioned cache, and keeps each loaded bundle in a static dictionary keyed by name. The loading
 * methods are coroutines that must be driven by StartCoroutine. They report through callbacks
 * instead of return values, and they call the success callback at once when the name is already
 * cached. SaveAssetBundle writes downloaded bytes to the Documents folder, so later LoadBundle or
 * OpenBundleOrDownloadThanSave calls read them from disk. Bundles stay cached until UnloadBundle
 * or UnloadAll releases them.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;	//Action
using System.Collections.Generic;

public class AssetBundleLoader
{
    public static WWW _DownloadStatus = null;
    /// <summary>
    /// Dictionary.Add throws on a duplicate key, and each loader checks ContainsKey before
    /// yielding. So two loads of the same name must not run at the same time.
    /// </summary>
    private static Dictionary<string, AssetBundle> m_vLoadedBundles =new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Reads &lt;name&gt;.assetbundle from the Documents folder, waits across frames for the
    /// request, then either caches the bundle or passes the WWW error text to the failure callback.
    /// </summary>
    public static IEnumerator LoadBundle(string strName, Action<AssetBundle, string> EventBundleDidLoad, Action<string> EventBundleSceneFailLoad)
    {
        if (!m_vLoadedBundles.ContainsKey(strName))
        {
            Debug.Log("Rozpoczynam odczytywanie BUNDLE z " + AssetBundleLoader.GetiPhoneDocumentsPath() + "/" + strName + ".assetbundle");
            WWW coDownload = new WWW("file:///" + AssetBundleLoader.GetiPhoneDocumentsPath() + "/" + strName + ".assetbundle");
            yield return coDownload;
            if (coDownload.error != null)
            {
                if (EventBundleSceneFailLoad != null)
                    EventBundleSceneFailLoad(coDownload.error);
            }
            else
            {
                m_vLoadedBundles.Add(strName, coDownload.assetBundle);

                if (EventBundleDidLoad != null)
                    EventBundleDidLoad(coDownload.assetBundle, strName);
            }
        }
        else
        {
            // A cached bundle is handed back without touching disk, in the coroutine's first step.
            if (EventBundleDidLoad != null)
                EventBundleDidLoad(m_vLoadedBundles[strName], strName);
        }
    }

    /// <summary>
    /// Fetches the bundle from strUrl. When bSaveAfterDownload is set, it writes the raw bytes to
    /// the Documents folder before caching the bundle.
    /// </summary>
    public static IEnumerator DownloadBundle(string strName, string strUrl, bool bSaveAfterDownload, Action<AssetBundle, string> EventBundleDidLoad, Action<string> EventBundleSceneFailLoad, Action<WWW> EventDownloadStarted)
    {
        if (!m_vLoadedBundles.ContainsKey(strName))
        {
            WWW coDownload = new WWW(strUrl);

            // EventDownloadStarted gets the live request before the yield, so callers can read its
            // progress while it runs.
            if (EventDownloadStarted != null)
                EventDownloadStarted(coDownload);

            yield return coDownload;
            if (coDownload.error != null)
            {
                Debug.Log("Error Loading Scene " + strUrl + " because " + coDownload.error);

                if (EventBundleSceneFailLoad != null)
                    EventBundleSceneFailLoad(coDownload.error);
            }
            else
            {
                if (bSaveAfterDownload)
                {
                    SaveAssetBundle(coDownload, strName);
                }

                m_vLoadedBundles.Add(strName, coDownload.assetBundle);

                if (EventBundleDidLoad != null)
                    EventBundleDidLoad(coDownload.assetBundle, strName);
            }
        }
        else
        {
            if (EventBundleDidLoad != null)
                EventBundleDidLoad(m_vLoadedBundles[strName], strName);
        }
    }

    /// <summary>
    /// Prefers the saved file. If no file exists, or reading it yields no bundle, it downloads from
    /// url, saves the bytes for next time and caches the bundle. Failure is judged by a null
    /// bundle, not by the error field.
    /// </summary>
    public static IEnumerator OpenBundleOrDownloadThanSave(string strName, string url,  Action<AssetBundle, string> EventBundleDidLoad, Action<string> EventBundleFailLoad, Action<WWW> EventDownloadStarted)
    {
        if (!m_vLoadedBundles.ContainsKey(strName))
        {
            if (IsBundleExist(strName))
            {
                WWW download = new WWW("file:///" + AssetBundleLoader.GetiPhoneDocumentsPath() + "/" + strName + ".assetbundle");
                yield return download;

                AssetBundle bundle = download.assetBundle;

                if (bundle != null)
                {
                    m_vLoadedBundles.Add(strName, bundle);

                    if (EventBundleDidLoad != null)
                        EventBundleDidLoad(bundle, strName);
                }
                else
                {
                    //try download
                    download = new WWW(url);
                    // This fallback request is not passed to EventDownloadStarted, so callers see
                    // progress only on the no-file path.
                    yield return download;
                    bundle = download.assetBundle;

                    if (bundle != null)
                    {
                        Debug.Log("zaladowalem bundle " + strName);

                        //save it
                        SaveAssetBundle(download, strName);

                        m_vLoadedBundles.Add(strName, bundle);

                        if (EventBundleDidLoad != null)
                            EventBundleDidLoad(bundle, strName);
                    } 
                    else
                    {
                        if (EventBundleFailLoad != null)
                            EventBundleFailLoad(download.error);
                    }
                }
            }
            else
            {
                //try download
                WWW download = new WWW(url);

                if (EventDownloadStarted != null)
                    EventDownloadStarted(download);
                
                yield return download;
                AssetBundle bundle = download.assetBundle;

                if (bundle != null)
                {
                    Debug.Log("zaladowalem + " + strName);

                    //save it
                    SaveAssetBundle(download, strName);

                    m_vLoadedBundles.Add(strName, bundle);

                    if (EventBundleDidLoad != null)
                        EventBundleDidLoad(bundle, strName);
                }
                else
                {
                    if (EventBundleFailLoad != null)
                        EventBundleFailLoad(download.error);
                }
            }
        }
        else
        {
            if (EventBundleDidLoad != null)
                EventBundleDidLoad(m_vLoadedBundles[strName], strName);
        }
    }

    /// <summary>
    /// Returns null for names not loaded yet, so callers must check before use.
    /// </summary>
    public static AssetBundle GetBundle(string strName)
    {
        if (m_vLoadedBundles.ContainsKey(strName))
        {
            return m_vLoadedBundles[strName];
        }

        return null;
    }

    public static void UnloadBundle(string strName)
    {
        if (m_vLoadedBundles.ContainsKey(strName))
        {
            // Unload(true) also destroys objects already loaded from the bundle. Removing the
            // entry makes the next load read the bundle again.
            m_vLoadedBundles[strName].Unload(true);
            m_vLoadedBundles.Remove(strName);
        }
    }

    public static void UnloadAll()
    {
        Dictionary<string, AssetBundle>.Enumerator it = m_vLoadedBundles.GetEnumerator();

        while(it.MoveNext())
        {
            it.Current.Value.Unload(true);
        }
        
        // Clearing waits until after the loop, because changing a dictionary while its enumerator
        // is in use makes MoveNext throw.
        m_vLoadedBundles.Clear();        
    }

    public static void SaveAssetBundle(WWW coWWW, string strName)				//Serwer - > Device
    {        
        string strIPhoneDocuments = GetiPhoneDocumentsPath();
        if (!Directory.Exists(strIPhoneDocuments))
        {
            Directory.CreateDirectory(strIPhoneDocuments);
        }

        //zapis
        string strIPhoneDocumentPathFile = strIPhoneDocuments + "/" + strName + ".assetbundle";
        // FileMode.Create replaces any older file with the same name.
        FileStream saveStream = new FileStream(strIPhoneDocumentPathFile, FileMode.Create);
        saveStream.Write(coWWW.bytes, 0, coWWW.bytes.Length);
        saveStream.Close();

        Debug.Log("Cache saved: " + strIPhoneDocumentPathFile);
    }

    /// <summary>
    /// Derives a Documents folder beside the application folder. With a dataPath of
    /// /Root/Game.app/Data, dropping the last five characters gives /Root/Game.app. Cutting at the
    /// last slash gives /Root, so the result is /Root/Documents.
    /// </summary>
    public static string GetiPhoneDocumentsPath()								//Serwer - > Device
    {
        string strDataPath = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
        strDataPath = strDataPath.Substring(0, strDataPath.LastIndexOf('/'));

        return strDataPath + "/" + "Documents";
    }

    public static bool IsBundleExist(string strName)
    {
        string strIPhoneDocuments = GetiPhoneDocumentsPath();
        string strIPhoneDocumentPathFile = strIPhoneDocuments + "/" + strName + ".assetbundle";

        return File.Exists(strIPhoneDocumentPathFile);
    }

    public static IEnumerator LoadScene(string strName, string strUrl, int nVersion, Action<AssetBundle, string> EventBundleSceneDidLoad, Action<string> EventBundleSceneFailLoad, Action<WWW> EventDownloadStarted)
    {
        if (!m_vLoadedBundles.ContainsKey(strName))
        {
            WWW coDownload = WWW.LoadFromCacheOrDownload(strUrl, nVersion);

            if (EventDownloadStarted != null)
                EventDownloadStarted(coDownload);

            yield return coDownload;
            if (coDownload.error != null)
            {
                Debug.Log("Error Loading Scene " + strUrl + " because " + coDownload.error);

                if (EventBundleSceneFailLoad != null)
                    EventBundleSceneFailLoad(coDownload.error);
            }
            else
            {
                m_vLoadedBundles.Add(strName, coDownload.assetBundle);

                if (EventBundleSceneDidLoad != null)
                    EventBundleSceneDidLoad(coDownload.assetBundle, strName);
            }
        }
        else
        {
            if (EventBundleSceneDidLoad != null)
                EventBundleSceneDidLoad(m_vLoadedBundles[strName], strName);
        }
    }

    /// <summary>
    /// Logs an increasing counter once per frame, since yield return null resumes on the next
    /// frame. It never ends by itself and runs until the coroutine is stopped.
    /// </summary>
    public static IEnumerator StartCounting()
    {
        int n = 0;
        while (true)
        {
            Debug.Log("n = " + n);
            n++;
            yield return null;
        }
    }
}
