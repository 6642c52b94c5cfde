namespace Model
{
	/// <summary>
	/// What a clan role allows.
	/// </summary>
	public static class CredentialsUtils
	{
		/// <summary>
		/// The admin and the co-admins manage the clan.
		/// </summary>
		public static bool CanManage(Clans.Credentials credentials)
		{
			return credentials == Clans.Credentials.ADMIN || credentials == Clans.Credentials.CO_ADMIN;
		}

		/// <summary>
		/// Those who manage the clan edit its name, banner, description, flag and visibility.
		/// </summary>
		public static bool CanEditClan(Clans.Credentials credentials)
		{
			return CanManage(credentials);
		}

		/// <summary>
		/// Any member invites to a public clan; to a private or hidden one, elders and above.
		/// </summary>
		public static bool CanSendInvites(Clans.Credentials credentials, Clans.Access clanType)
		{
			if (clanType == Clans.Access.PUBLIC)
			{
				return credentials != Clans.Credentials.NOT_MEMBER;
			}
			return CanManage(credentials) || credentials == Clans.Credentials.ELDER;
		}
	}
}
