namespace RenreRia.DressOrganization
{
	/// <summary>
	/// Dresses the pet, as TallenorDressController dresses the character.
	/// </summary>
	public class TallenorPetDressController : TallenorDressController
	{
		private static TallenorPetDressController mSharedPetController;

		public static new TallenorPetDressController SharedController
		{
			get { return mSharedPetController; }
		}

		protected override void Awake()
		{
			mSharedPetController = this;
			DontDestroyOnLoad(gameObject);
		}
	}
}
