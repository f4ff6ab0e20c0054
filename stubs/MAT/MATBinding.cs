// Stand-in for the MAT (Tune) attribution SDK's binding (namespace MATSDK): it records the user id
// the game hands it; nothing is sent anywhere.
namespace MATSDK
{
	public static class MATBinding
	{
		/// <summary>The last user id given to SetUserId (null until then).</summary>
		public static string UserId { get; private set; }

		public static void SetUserId(string userId)
		{
			UserId = userId;
			UnityEngine.Debug.Log("MAT: SetUserId " + userId);
		}
	}
}
