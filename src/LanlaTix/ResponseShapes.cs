/*
 * Plain public-field data holders: a code number, arrays of named texts and of messages with popup
 * flag, reward, subject and button, and the REF_CODE_ERROR cases.
 */
namespace LanlaTix
{
	public class CodeSection
	{
		public int code;
	}

	public class TextInfo
	{
		public SocialTextInfo[] dtext;
		public MessageTextInfo[] umessages;
	}

	public class SocialTextInfo
	{
		public string name;
		public string text;
	}

	public class MessageTextInfo
	{
		public bool popup;
		public long reward;
		public string message;
		public string subject;
		public string buttonText;
		public string buttonLink;
	}

	public enum REF_CODE_ERROR
	{
		BLANK,
		ALREADY_USED,
		REFER_HIMSELF,
		WRONG,
		ERROR,
		CONNECTION_ERROR
	}
}
