using UnityEngine;

/// <summary>
/// The player's account as a sign-in service links it to the device (a sign-in service, not
/// rebuilt: a plain stand-in that logs what it is asked).
/// </summary>
public class AccountManager
{
	public static readonly AccountManager Instance = new AccountManager();

	/// <summary>
	/// Links the device's account to the sign-in service, restoring the account linked there; with
	/// unlink, drops the link.
	/// </summary>
	public void LinkRestore(bool unlink)
	{
		Debug.Log("AccountManager: device " + (unlink ? "unlinked" : "linked"));
	}
}
