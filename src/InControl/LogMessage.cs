/*
 * Log severity levels, plus a message that pairs text with its level.
 */
namespace InControl
{
	public enum LogMessageType
	{
		Info = 0,
		Warning,
		Error
	};


	public struct LogMessage
	{
		public string text;
		public LogMessageType type;
	}
}
