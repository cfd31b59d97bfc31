namespace Models
{
	/// <summary>
	/// A challenge reached whose reward can be claimed; period tells weekly rounds apart.
	/// </summary>
	public class UserChallengeCleared : WebModelBase
	{
		public int challenge_id { get; set; }

		public int period { get; set; }
	}
}
