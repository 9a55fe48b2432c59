namespace MellaVio.Common.Util
{
	using System;
	using System.Diagnostics;
	
	public class NTLog : IDisposable
	{
		/// Member variabls
		private string logName;
		private string eventName;
		private bool	disposed = false;
		private EventLog	log = null;

		public string LogName { get { return logName; } }
		public string EventName { get { return eventName; } }
		public bool Disposed { get { return disposed; } }

		public NTLog(string _logname, string _eventName)
		{
			logName = _logname;
			eventName = _eventName;
			// create if it doesn't exist
			try
			{
				// Registering a source can fail without administrative rights; the error is
				// swallowed, so construction never throws.
				if( !EventLog.SourceExists(eventName) )
					EventLog.CreateEventSource(eventName, logName);
			}
			catch {}
		}

		public void Dispose()
		{
			// The flag makes repeated Dispose calls no-ops.
			if( !disposed )
			{
				disposed = true;
				// IDisposable.Dispose
				if( log != null )
				{
					log.Close();
					log.Dispose();
					log = null;
				}
			}
		}

		/// <summary>
		/// Creates the EventLog lazily on first write, bound to the configured log and source.
		/// </summary>
		private void checkLog()
		{
			if( log == null )
			{
				log = new EventLog(logName);
				log.Source = eventName;
			}
		}
		/// Write the message to the Log.
		/// <summary>
		/// <param name="Message"></param>Message to write
		/// </summary>
		public void Log(string Message)
		{
			checkLog();
			log.WriteEntry(Message); //Writes the message to the log
			// Only this overload closes after writing; the instance stays non-null, so checkLog
			// reuses it.
			log.Close();
		}

		/// <summary>
		/// <param name="Message"></param>Message to write
		/// <param name="EntryType"></param>EntryType of Message
		/// </summary>
		public void Log(string Message, EventLogEntryType EntryType)
		{	
			checkLog();
			log.WriteEntry(Message, EntryType); //Writes the message to the log, including the Entry Type
		}

		/// <summary>
		/// <param name="Message"></param>Message to write
		/// <param name="EntryType"></param>EntryType of Message
		/// <param name="EventID"></param>Custom EventID
		/// </summary>
		public void Log(string Message, EventLogEntryType EntryType, int EventID)
		{
			checkLog();
			log.WriteEntry(Message, EntryType, EventID); //Writes the message to the log, including the Entry Type and custom EventID
		}

		/// <summary>
		/// <param name="Message"></param>Message to write
		/// <param name="EntryType"></param>EntryType of Message
		/// <param name="Category"></param>Custom Properties of Message
		/// <param name="EventID"></param>Custom EventID
		/// </summary>
		public void Log(string Message, EventLogEntryType EntryType, short Category, int EventID)
		{
			checkLog();
			// WriteEntry takes the event ID before the category, the reverse of this method's
			// parameter order.
			log.WriteEntry(Message, EntryType, EventID, Category); //Writes the message to the log, including the Entry Type, custom EventID and Category
		}
	}
}
