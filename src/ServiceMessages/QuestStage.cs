/*
 * Quest stage message data carrying whether that stage is completed.
 */
namespace ServiceMessages
{
	public class QuestStage : MessageData
	{
		public bool completed;
	}
}
