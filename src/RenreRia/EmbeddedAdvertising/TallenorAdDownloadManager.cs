/*
 * Fetches an ad index document and ad images with Unity's WWW, keeping a copy of each successful
 * download in the temporary cache folder. Both methods are coroutines that end by passing their
 * result, which may be null, to a callback, so callers start them with StartCoroutine and read the
 * result there. The index prefers the network and reads its cached copy only when the network
 * fetch or parse fails. Images prefer an existing cached file and go to the network only when none
 * exists.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;

using Boomlagoon.JSON;
using RenreRia.GlobalCommon;

namespace RenreRia.EmbeddedAdvertising
{
    /// <summary>
    /// tallenor ad download manager.
    /// </summary>
    class TallenorAdDownloadManager
    {
        public TallenorAdDownloadManager()
        {
        }

        public IEnumerator DownloadIndexData(string pUrl, Action<TallenorAdIndexData> pEndAction)
        {
#region cluster init
            string tUrlLocaltion = null;
#endregion // cluster init

#region core logic
            TallenorAdIndexData indexData = null;
            // Cache name example: for a URL ending in ads/index.json the path is
            // <temporaryCachePath>/index_.json, because GetExtension keeps its leading dot.
            string cachePath = Application.temporaryCachePath + "/" + Path.GetFileNameWithoutExtension(pUrl) + "_" + Path.GetExtension(pUrl);
            if (File.Exists(cachePath))
            {
                // Stays null when no earlier copy exists, and that skips the fallback read below.
                tUrlLocaltion = TallenorPlatformSpecialSettings.LocalPathProtocalHeader + cachePath;
            }

            // check net state
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                using (WWW www = new WWW(pUrl))
                {
                    yield return www;
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogWarning(GetType() + "->DownloadIndexData: www error [" + www.error + "]");
                    }
                    else
                    {
                        {
                            // parse json string to json object
                            JSONObject jo = JSONObject.Parse(www.text);
                            if (jo != null)
                            {
                                // phase index data from json object
                                indexData = TallenorAdIndexData.PhaseData(jo);
                                // Only a response that parsed into index data is written, so a
                                // malformed response does not overwrite the last good cached copy.
                                if (indexData != null)
                                {
                                    //write index data to device
                                    File.WriteAllBytes(cachePath, www.bytes);
                                }
                                else
                                {
                                    Debug.LogWarning(GetType() + "->DownloadIndexData: index data parse failed.");
                                }
                            }
                            else 
                            {
                                Debug.LogWarning(www.text);
                                Debug.LogWarning(GetType() + "->DownloadIndexData: json parse failed.");
                            }
                        }
                    }
                }
            }
            
            // if index data download failed, read data from cache
            if (indexData == null && !string.IsNullOrEmpty(tUrlLocaltion))
            {
                // Reached when reachability is off, the request errored or parsing yielded null;
                // the cached file is read through the local path protocol header instead of the
                // remote URL.
                using (WWW www = new WWW(tUrlLocaltion))
                {
                    yield return www;
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogWarning(GetType() + "->DownloadIndexData: www error [" + www.error + "]");
                    }
                    else
                    {
                        // parse json string to json object
                        JSONObject jo = JSONObject.Parse(www.text);
                        if (jo != null)
                        {
                            // phase index data from json object
                            indexData = TallenorAdIndexData.PhaseData(jo);
                            if (indexData == null)
                            {
                                Debug.LogWarning(GetType() + "->DownloadIndexData: index data parse failed.");
                            }
                        }
                        else
                        {
                            Debug.LogWarning(www.text);
                            Debug.LogWarning(GetType() + "->DownloadIndexData: json parse failed.");
                        }
                    }
                }
            }
#endregion // core logic

            /*  invoke callback.    */
            if (pEndAction != null)
            {
                // Invoked even when both sources fail, in which case indexData is null.
                pEndAction(indexData);
            }
        }
    
        /// <summary>
        /// pVersion is part of the cache name, so changing it forces a fresh download: banner.png
        /// with version 3 caches as banner_3.png, and a later call with version 4 finds no file and
        /// fetches again.
        /// </summary>
        public IEnumerator DownloadImage(string pUrl, int pVersion, Action<Texture2D> pEndAction)
        {
#region cluster init
            Texture2D texture = null;
#endregion // cluster init

#region core logic
            string cachePath = Application.temporaryCachePath +
                "/" + Path.GetFileNameWithoutExtension(pUrl) + "_" + pVersion + Path.GetExtension(pUrl);
            if (File.Exists(cachePath))
            {
                // With a cached file present, the request goes to the local file and no network
                // request is made.
                pUrl = TallenorPlatformSpecialSettings.LocalPathProtocalHeader + cachePath;
            }
            using (WWW www = new WWW(pUrl))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogWarning(GetType() + "->DownloadIndexData: www error [" + www.error + "]");
                }
                else
                {
                    // The bytes are written back on every success, including when they were just
                    // read from the cache file, which rewrites it with the same content.
                    texture = www.textureNonReadable;
					//writing data to device.
					File.WriteAllBytes(cachePath, www.bytes);
                }
            }
#endregion // core logic

            /*  invoke callback.    */
            if (pEndAction != null)
            {
                // Receives null whenever the request reported an error.
                pEndAction(texture);
            }
        }
    }
}
