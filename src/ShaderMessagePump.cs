

internal abstract partial class ShaderMessagePump : GraphicsApiLibrary
{
	protected override void ReleaseResources()
	{
		if (messageText != null)
		{
			messageText.Dispose();
			messageText = null;
		}
		messageLengths = null;
		messageSeverities = null;
		messageSources = null;
		messageTypes = null;
		base.ReleaseResources();
	}

	/// <summary>
	/// Polls repeatedly until a poll returns no messages, draining the queue.
	/// </summary>
	protected override void Start(string context, int options)
	{
		base.Start(context, options);
		do
		{
		} while (PollMessages(context));
	}

	/// <summary>
	/// Unsigned subtraction turns each range check into one comparison: type must be 33356..33360,
	/// source must not be 33352, and severity must be 37190 or 37191.
	/// </summary>
	[HotPath]
	static bool IsReportable(int type, int source, int severity)
	{
		if ((uint)(type - 33356) > 4u)
		{
			return false;
		}
		if (source == 33352)
		{
			return false;
		}
		if ((uint)(severity - 37190) > 1u)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Buffers are allocated once, at 65536 bytes or more with 12 slots. A non-positive maximum
	/// length leaves an empty array that disables polling for good. A null context fetches and
	/// discards messages.
	/// </summary>
	bool PollMessages(string context)
	{
		int count;
		if (messageLengths == null)
		{
			int capacity;
			if ((capacity = GetMaxDebugMessageLength()) > 0)
			{
				messageText = ByteBuffer.Allocate(MathUtil.Max(65536, capacity));
				messageLengths = new int[12];
				messageSeverities = new int[12];
				messageSources = new int[12];
				messageTypes = new int[12];
			}
			else
			{
				messageLengths = new int[0];
			}
		}
		if (messageLengths.Length == 0)
		{
			return false;
		}
		messageText.Rewind();
		count = FetchDebugMessages(messageText, messageLengths, messageSeverities, messageSources, messageTypes);
		if (context == null)
		{
			return count > 0;
		}
		LogChannel log = GetDebugLog();
		int offset = 0;
		for (int i = 0; i < count; i++)
		{
			if (IsReportable(messageTypes[i], messageSources[i], messageSeverities[i]))
			{
				// The text is one byte shorter than the reported length, while the offset advances
				// by the full length.
				string text = SingleByteEncoding.UsAscii.GetString(messageText.SetWindow(offset, messageLengths[i] - 1));
				text = TextBuilder.CreateEncoder("#: #").Append(context, (TextEscaper)null)
					.njh(text, (TextEscaper)null);
				log.Write((messageSeverities[i] == 37190) ? LogVerbosity.Error : LogVerbosity.Warning, text);
			}
			offset += messageLengths[i];
		}
		return count > 0;
	}
}
