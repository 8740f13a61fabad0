namespace RenreRia.EmbeddedAdvertising
{
    /// <summary>
    /// tallenor ad item data: one embedded ad of the index, its image and the image's version.
    /// </summary>
    public class TallenorAdItemData
    {
        public string imageUrl;
        public int imageVersion;

        public TallenorAdItemData(string pImageUrl, int pImageVersion)
        {
            imageUrl = pImageUrl;
            imageVersion = pImageVersion;
        }
    }
}
