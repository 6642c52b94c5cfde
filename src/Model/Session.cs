/*
 * Groups the message names for login responses, checksum updates, server notices, maintenance and
 * received messages.
 */
namespace Model
{

public class Session
{
	public const string LOGIN_RESPONSE = "LoginResponse";
	public const string CHECKSUM_UPDATED = "ChecksumUpdated";
	public const string SERVER_NOTICE = "Notice";
	public const string SERVER_MAINTENANCE = "ServerMaintenance";
	public const string MESSAGE_RECEIVED = "Received";

}

}
