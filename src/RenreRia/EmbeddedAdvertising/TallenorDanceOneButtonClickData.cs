namespace RenreRia.EmbeddedAdvertising
{
    /// <summary>
    /// tallenor dance one button click data: where a single tap button shows, under the buttons' place.
    /// </summary>
    public class TallenorDanceOneButtonClickData
    {
        public float x;
        public float y;
    }
}
