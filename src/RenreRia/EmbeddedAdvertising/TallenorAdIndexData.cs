using System.Collections.Generic;

using Boomlagoon.JSON;

namespace RenreRia.EmbeddedAdvertising
{
    /// <summary>
    /// tallenor ad index data: the embedded ads listed by the downloaded index, e.g.
    /// {"ads": [{"image": "http://host/logo.png", "version": 3}]}.
    /// </summary>
    public class TallenorAdIndexData
    {
        public List<TallenorAdItemData> ads = new List<TallenorAdItemData>();

        /// <summary>
        /// Null when the index has no "ads" list; an ad without a version has version 0.
        /// </summary>
        public static TallenorAdIndexData PhaseData(JSONObject pJsonObject)
        {
            JSONArray adArray = pJsonObject.GetArray("ads");
            if (adArray == null)
            {
                return null;
            }

            TallenorAdIndexData indexData = new TallenorAdIndexData();
            foreach (JSONValue adValue in adArray)
            {
                JSONObject adObject = adValue.Obj;
                if (adObject == null || string.IsNullOrEmpty(adObject.GetString("image")))
                {
                    return null;
                }
                indexData.ads.Add(new TallenorAdItemData(adObject.GetString("image"), (int)adObject.GetNumber("version")));
            }
            return indexData;
        }
    }
}
