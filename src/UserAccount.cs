using System;
using System.Collections;
using Models;

/// <summary>
/// The player's credentials on this device, saved encrypted once the server created the user.
/// Logged in lasts until the game is reset.
/// </summary>
[Serializable]
public class UserAccount : WebModelBase
{
	private const string FileName = "account.dat";

	[NonSerialized]
	private bool isLoggedIn;

	public string auth_id { get; set; }

	public string password { get; set; }

	public bool IsCreated
	{
		get { return !string.IsNullOrEmpty(auth_id) && !string.IsNullOrEmpty(password); }
	}

	public bool IsLoggedIn
	{
		get { return isLoggedIn; }
	}

	public static UserAccount Load()
	{
		UserAccount account = Serializer.LoadEncrypted<UserAccount>(FileName);
		return account != null ? account : new UserAccount();
	}

	/// <summary>
	/// Takes auth_id and password from the user/create answer and saves them.
	/// </summary>
	public void SetNewUserInfo(Hashtable data)
	{
		LoadData(data);
		if (IsCreated)
		{
			Serializer.SaveEncrypted(FileName, this);
		}
	}

	public void SetLoginInfo(Hashtable data)
	{
		isLoggedIn = data != null;
	}
}
