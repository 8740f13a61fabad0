namespace RenreRia.EmbeddedAdvertising
{
    /// <summary>
    /// tallenor dance button app data: one beat, in seconds from the dance's start, and the single
    /// and double tap buttons shown for it (either list may be missing).
    /// </summary>
    public class TallenorDanceButtonAppData
    {
        public float ShowTime;
        public TallenorDanceOneButtonClickData[] oneButtonClickDatas;
        public TallenorDanceTwoButtonClickData[] twoButtonClickDatas;
    }
}
