using System;
using System.Collections;
using UnityEngine;

using LitJson;
using RenreRia.GlobalCommon;

namespace RenreRia.EmbeddedAdvertising
{
    /// <summary>
    /// tallenor dance data manager: reads a dance's button data file through WWW and parses it.
    /// </summary>
    public class TallenorDanceDataManager
    {
        public TallenorDanceDataManager()
        {
        }

        public IEnumerator DownloadDanceData(string pPath, Action<TallenorDanceButtonIndexData> pEndAction)
        {
            TallenorDanceButtonIndexData indexData = null;
            // WWW reads a URL, so a plain path (the streaming assets of a desktop) becomes a file URL.
            string tUrl = pPath.Contains("://") ? pPath : TallenorPlatformSpecialSettings.LocalPathProtocalHeader + pPath;
            using (WWW www = new WWW(tUrl))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogWarning(GetType() + "->DownloadDanceData: www error [" + www.error + "]");
                }
                else
                {
                    try
                    {
                        indexData = JsonMapper.ToObject<TallenorDanceButtonIndexData>(www.text);
                    }
                    catch (JsonException e)
                    {
                        Debug.LogWarning(GetType() + "->DownloadDanceData: json parse failed [" + e.Message + "]");
                    }
                }
            }

            /*  invoke callback.    */
            if (pEndAction != null)
            {
                // Receives null when the file can't be read or parsed.
                pEndAction(indexData);
            }
        }
    }
}
