namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A set of idle animations a character plays in turn: the first is its pose, the others are
	/// played now and then between them.
	/// </summary>
	public class TallenorRoleIdleAnimPlayerData
	{
		public string[] animNames;
		public float idleInterval;

		public TallenorRoleIdleAnimPlayerData(float pIdleInterval, params string[] pAnimNames)
		{
			idleInterval = pIdleInterval;
			animNames = pAnimNames;
		}
	}
}
