/*
 * Holds a process-wide list of messages and a message item that formats its own display text.
 */
using System.ComponentModel;
using System;

namespace Sydevan.Asms2
{
	//This is a static class to persist message history
	public static class History
	{
		/// <summary>
		/// Shared static list; BindingList raises change events, so bound controls update as items
		/// are added.
		/// </summary>
		public static BindingList<MessageHistoryItem> historyList = new BindingList<MessageHistoryItem>();
	}

	public class MessageHistoryItem
	{
		public int Id { get; set; }
		public string Type { get; set; }
		public string Message { get; set; }
		public DateTime Time { get; set; }
		/// <summary>
		/// For example, Type "Error" and Message "Disk full" give "Error: Disk full @ " followed by
		/// Time in the current culture's format.
		/// </summary>
		public string FullMessage => Type + ": " + this.Message + " @ " + this.Time;
        public string TimeOccured => Time.ToString();
    }
}
