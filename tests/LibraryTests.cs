/*
 * Tests the shared helpers: the Crypto round trip, the address rules of NetUtil.ValidEmail,
 * NetUtil.IsInternetConnected and entries written by NTLog.
 */
namespace MellaVio.Common.Util.Tests
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Net.NetworkInformation;
	using Xunit;

	public class LibraryTests
	{
		[Fact]
		public void DecryptGivesBackWhatEncryptHid()
		{
			// Non-ASCII characters check that the round trip keeps all of Unicode, not just ASCII.
			string text = "My email server pässwörd ✓";
			string cipher = Crypto.Encrypt(text);
			Assert.NotEqual(text, cipher);
			Assert.Equal(text, Crypto.Decrypt(cipher));
		}

		[Fact]
		public void ValidEmailRules()
		{
			Assert.True(NetUtil.ValidEmail("some_one@some-where.com", 80));
			Assert.False(NetUtil.ValidEmail("some@one@somewhere.com", 80));
			Assert.False(NetUtil.ValidEmail("someone@somewhere.com.", 80));
			Assert.False(NetUtil.ValidEmail("someone@somewhere..com", 80));
			Assert.False(NetUtil.ValidEmail("some one@somewhere.com", 80));
			Assert.False(NetUtil.ValidEmail("@somewhere.com", 80));
			Assert.False(NetUtil.ValidEmail("someone@", 80));
			Assert.False(NetUtil.ValidEmail("someone@somewhere.com", 20));
			// The array form is true only when each address passes.
			Assert.True(NetUtil.ValidEmail(new string[] { "one@somewhere.com", "two@elsewhere.com" }, 80));
			Assert.False(NetUtil.ValidEmail(new string[] { "one@somewhere.com", "two@@elsewhere.com" }, 80));
		}

		[Fact]
		public void IsInternetConnectedAnswersAsTheNetworkInterfacesDo()
		{
			// Compared with the system's own answer, so the test holds online or offline.
			Assert.Equal(NetworkInterface.GetIsNetworkAvailable(), NetUtil.IsInternetConnected());
		}

		[Fact]
		public void NTLogWritesEntriesThatEventLogReadsBack()
		{
			// Under Mono this sends EventLog to files in a new temporary folder instead of the
			// system log.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
			// A GUID message lets Single find exactly the entries of this run.
			string message = Guid.NewGuid().ToString();
			using( NTLog log = new NTLog("Application", "Dynamic IP Monitor") )
			{
				log.Log(message);
				// The one-argument Log writes Information; this call passes the type, category 7
				// and instance id 42, all read back below.
				log.Log(message + " warning", EventLogEntryType.Warning, 7, 42);
			}

			EventLogEntry[] entries = new EventLog("Application").Entries.Cast<EventLogEntry>().ToArray();
			EventLogEntry plain = entries.Single(e => e.Message == message);
			EventLogEntry warning = entries.Single(e => e.Message == message + " warning");
			Assert.Equal("Dynamic IP Monitor", plain.Source);
			Assert.Equal(EventLogEntryType.Information, plain.EntryType);
			Assert.Equal("Dynamic IP Monitor", warning.Source);
			Assert.Equal(EventLogEntryType.Warning, warning.EntryType);
			Assert.Equal(42, warning.InstanceId);
			Assert.Equal(7, warning.CategoryNumber);
		}
	}
}
