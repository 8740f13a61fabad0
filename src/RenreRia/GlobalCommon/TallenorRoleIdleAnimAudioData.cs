namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// The sound an idle animation plays: a clip in Resources, looped or once.
	/// </summary>
	public class TallenorRoleIdleAnimAudioData
	{
		private string mAudioResourceName;
		private bool mAudioIsLoop;

		public TallenorRoleIdleAnimAudioData(string pAudioResourceName, bool pAudioIsLoop = false)
		{
			mAudioResourceName = pAudioResourceName;
			mAudioIsLoop = pAudioIsLoop;
		}

		public string AudioResourceName
		{
			get { return mAudioResourceName; }
		}

		public bool AudioIsLoop
		{
			get { return mAudioIsLoop; }
		}
	}
}
