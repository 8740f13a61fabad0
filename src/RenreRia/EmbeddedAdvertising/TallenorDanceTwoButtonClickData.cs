namespace RenreRia.EmbeddedAdvertising
{
    /// <summary>
    /// tallenor dance two button click data: where a double tap button shows, under the buttons' place.
    /// </summary>
    public class TallenorDanceTwoButtonClickData
    {
        public float x;
        public float y;
    }
}
