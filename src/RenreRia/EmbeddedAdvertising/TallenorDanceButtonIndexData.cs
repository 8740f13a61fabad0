namespace RenreRia.EmbeddedAdvertising
{
    /// <summary>
    /// tallenor dance button index data: the beats of a dance file, e.g.
    /// {"AppDatas": [{"ShowTime": 2, "oneButtonClickDatas": [{"x": -300, "y": 100}]}]}.
    /// </summary>
    public class TallenorDanceButtonIndexData
    {
        public TallenorDanceButtonAppData[] AppDatas;
    }
}
