/*
 * Checks IPMonitor and MainForm against two local servers: QueryService answers every HTTP request
 * with one fixed address, and SmtpListener records the login, recipients and messages of a mail
 * session. Each test first points IPMonitor.AppDataPath at a new empty folder, then drives
 * GetConfig, CheckIP and SetConfig and reads the saved file back. A free port with nothing
 * listening stands for a service that is down.
 */
namespace MellaVio.Common.Util.IPMonitor.Tests
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;
	using System.Windows.Forms;
	using System.Xml;
	using Xunit;

	// IPMonitor.AppDataPath is static: these tests run one after the other, in one class
	public class IPMonitorTests
	{
		/// <summary>
		/// The new folder holds no configuration file, so no test reads what another one saved.
		/// </summary>
		private static string NewAppDataPath()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			IPMonitor.AppDataPath = folder;
			return folder;
		}

		/// <summary>
		/// Reads the address from the file on disk, not from memory, to prove it was saved.
		/// </summary>
		private static string SavedExternalIP(string folder)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(folder, IPMonitor.CONFIGFILE));
			return doc.DocumentElement.GetAttribute("ExternalIP");
		}

		/// <summary>
		/// Binding port 0 lets the system pick a free port; once stopped, nothing listens on it,
		/// and the caller may listen there itself.
		/// </summary>
		internal static int FreePort()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			return port;
		}

		[Fact]
		public void CheckIPSavesTheNewAddressOnceItIsMailed()
		{
			SmtpListener smtp = new SmtpListener();
			string folder = NewAppDataPath();
			IPMonitor monitor = new IPMonitor();
			monitor.GetConfig();
			// Nothing listens at this port, so the query fails.
			monitor.config.QueryURL = "http://127.0.0.1:" + FreePort() + "/";
			monitor.config.UISMTPServerAddress = "127.0.0.1";
			monitor.config.SMTPPort = FreePort();
			monitor.config.ToEmail = "one@somewhere.com;two@elsewhere.com";
			monitor.config.UIUserID = "monitor";
			monitor.config.UIPassword = "secret";

			// no Query URL service, then no SMTP server: nothing changes, so that the next check mails the address
			monitor.CheckIP();
			monitor.config.QueryURL = new QueryService().Url;
			monitor.CheckIP();
			Assert.Null(monitor.config.ExternalIP);
			Assert.False(File.Exists(Path.Combine(folder, IPMonitor.CONFIGFILE)));

			// With SmtpListener now answering, the mail succeeds; the login is stored as
			// "monitor:secret", and ToEmail is split at ';' into the two recipients.
			monitor.config.SMTPPort = smtp.Port;
			monitor.CheckIP();
			Assert.Equal("10.1.2.3", monitor.config.ExternalIP);
			Assert.Equal("10.1.2.3", SavedExternalIP(folder));
			Assert.Equal(new string[] { "monitor:secret" }, smtp.Logins);
			Assert.Equal(new string[] { "one@somewhere.com", "two@elsewhere.com" }, smtp.Recipients);
			Assert.Contains("New IP address is 10.1.2.3", smtp.Messages.Single());

			// Same address as the saved one, so no second message is sent.
			monitor.CheckIP();
			Assert.Single(smtp.Messages);
		}

		[Fact]
		public void CheckRunUpdatesIpMonXmlWithoutShowingTheWindow()
		{
			string folder = NewAppDataPath();
			IPMonitor monitor = new IPMonitor();
			monitor.GetConfig();
			monitor.config.QueryURL = new QueryService().Url;
			monitor.config.ToEmail = String.Empty; // no notification in this test
			monitor.SetConfig();

			bool visible = false;
			MainForm form = new MainForm();
			// The check runs here, before Application.Run; MainForm_Load then closes the form
			// before it is shown.
			form.SetExecMode(folder, new string[] { "/check" });
			// Records whether the form became visible at any moment; the Shown handler closes it
			// if it was shown, so Application.Run returns instead of blocking the test.
			form.VisibleChanged += delegate { visible |= form.Visible; };
			form.Shown += delegate { form.Close(); };
			Application.Run(form);
			Assert.False(visible);
			Assert.Equal("10.1.2.3", SavedExternalIP(folder));
		}

		[Fact]
		public void SavedConfigurationKeepsSMTPPortAndTimeout()
		{
			NewAppDataPath();
			// Only ExternalIP is set, so SMTPPort and SMTPTimeout keep what GetConfig gave in an
			// empty folder; reading them back with a new instance checks they survive the save.
			IPMonitor saved = new IPMonitor();
			saved.GetConfig();
			saved.config.ExternalIP = "10.9.8.7";
			saved.SetConfig();

			IPMonitor read = new IPMonitor();
			read.GetConfig();
			Assert.Equal("10.9.8.7", read.config.ExternalIP);
			Assert.Equal(25, read.config.SMTPPort);
			Assert.Equal(60, read.config.SMTPTimeout);
		}

		[Fact]
		public void PasswordIsNeverShownInClear()
		{
			// Goes through TypeDescriptor as the property grid does; "secret" has six characters,
			// so six asterisks.
			PropertyDescriptor password = TypeDescriptor.GetProperties(typeof(Configuration))["UIPassword"];
			Assert.Equal("******", password.Converter.ConvertToString("secret"));
			Assert.False(password.Converter.CanConvertFrom(typeof(string)));
			Assert.Contains(PasswordPropertyTextAttribute.Yes, password.Attributes.Cast<Attribute>());
		}
	}

	/// <summary>
	/// The Query URL's service: every page says "Current IP Address: 10.1.2.3".
	/// </summary>
	class QueryService
	{
		private HttpListener listener = new HttpListener();
		public string Url;

		public QueryService()
		{
			Url = "http://127.0.0.1:" + IPMonitorTests.FreePort() + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			listener.BeginGetContext(Answer, null);
		}

		private void Answer(IAsyncResult result)
		{
			HttpListenerContext context = listener.EndGetContext(result);
			// Waits for the next request before answering this one, so every later request is
			// served too.
			listener.BeginGetContext(Answer, null);
			byte[] page = Encoding.ASCII.GetBytes("<html><body>Current IP Address: 10.1.2.3</body></html>");
			context.Response.OutputStream.Write(page, 0, page.Length);
			context.Response.Close();
		}
	}

	/// <summary>
	/// A minimal SMTP server that asks for AUTH LOGIN and keeps the logins, recipients and messages that it gets.
	/// </summary>
	class SmtpListener
	{
		private TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		public List<string> Logins = new List<string>();
		public List<string> Recipients = new List<string>();
		public List<string> Messages = new List<string>();
		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

		public SmtpListener()
		{
			listener.Start();
			// A background thread, so the endless loop does not keep the test process alive.
			Thread thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		private void Serve()
		{
			while( true )
			{
				// Serves one client at a time until QUIT or end of stream, then closes the
				// connection.
				using( TcpClient client = listener.AcceptTcpClient() )
				{
					StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
					StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII);
					writer.AutoFlush = true;
					// SMTP lines end with CR LF.
					writer.NewLine = "\r\n";
					writer.WriteLine("220 test SMTP");
					for( string line = reader.ReadLine(); line != null && line != "QUIT"; line = reader.ReadLine() )
					{
						if( line.StartsWith("EHLO") )
							writer.WriteLine("250-test\r\n250 AUTH LOGIN");
						else if( line == "AUTH LOGIN" )
						{
							// The client answers each of the two challenges with one base64 line;
							// the pair is stored as "login:password".
							writer.WriteLine("334 VXNlcm5hbWU6");
							string login = Decode(reader.ReadLine());
							writer.WriteLine("334 UGFzc3dvcmQ6");
							Logins.Add(login + ":" + Decode(reader.ReadLine()));
							writer.WriteLine("235 Authenticated");
						}
						else if( line == "DATA" )
						{
							writer.WriteLine("354 Go ahead");
							StringBuilder message = new StringBuilder();
							// A line holding only "." ends the message.
							for( string data = reader.ReadLine(); data != "."; data = reader.ReadLine() )
								message.AppendLine(data);
							Messages.Add(message.ToString());
							writer.WriteLine("250 Queued");
						}
						else
						{
							if( line.StartsWith("RCPT TO:") )
								Recipients.Add(line.Substring(8).Trim('<', '>', ' '));
							writer.WriteLine("250 OK");
						}
					}
					writer.WriteLine("221 Bye");
				}
			}
		}

		private static string Decode(string base64)
		{
			// The base64 bytes are read as UTF-8 text.
			return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
		}
	}
}
