namespace MellaVio.Common.Util.IPMonitor
{
	using System;
	using System.Xml;
	using System.Xml.Serialization;
	using System.IO;
	using System.Net;
	using System.Text.RegularExpressions;
	using System.Net.Mail;
	using System.ComponentModel;

	/// <summary>
	/// Queries the external address, mails a change and saves the configuration to
	/// AppDataPath\IpMon.xml.
	/// </summary>
	public class IPMonitor
	{
		// IpMon configuration data
		public const string CONFIGFILE = "IpMon.xml";
		public Configuration config;

		// SMTP configuration data
		private const string SMTPBASE = "http://schemas.microsoft.com/cdo/configuration/";
		private const int MAX_EMAILADDRESS = 80;

		// private members
		private NTLog evtLog = new NTLog("Application", "Dynamic IP Monitor");

		// Configuration file location
		public static string AppDataPath = String.Empty;

		/// <summary>
		/// Send the notification e-mail with the current external IP address.
		/// </summary>
		/// <returns>false when sending the e-mail failed</returns>
		private bool SendMail()
		{
			bool bResult = true;
			// Invalid From or To addresses skip sending but leave bResult true, so CheckIP still
			// saves the new address.
			if( config != null && NetUtil.ValidEmail(config.FromEmail, MAX_EMAILADDRESS) )
			{
				// Addresses may be separated by ';' or ','. An empty ToEmail, or a trailing
				// separator, gives an empty entry that fails validation.
				string [] ToArr = config.ToEmail.Split(";,".ToCharArray());
				if( NetUtil.ValidEmail(ToArr, MAX_EMAILADDRESS) )
				{
					MailMessage message = new MailMessage();
					SmtpClient client = new SmtpClient();
					message.From = new MailAddress(config.FromEmail);
					foreach( string email in ToArr )
					{
						message.To.Add(new MailAddress(email));
					}

					message.Subject = config.EmailSubject;
					message.Body = "New IP address is " + config.ExternalIP;
					client.Host = config.UISMTPServerAddress;
					try
					{
						// SMTPTimeout is in seconds and SmtpClient.Timeout in milliseconds: 60
						// becomes 60000.
						client.Timeout = config.SMTPTimeout * 1000;
						client.Port = config.SMTPPort;
						client.EnableSsl = config.SMTPEnableSSL;
						client.Credentials = new NetworkCredential(config.UIUserID, config.UIPassword);
						client.SendCompleted += new SendCompletedEventHandler(SmtpClient_SendCompleted);
						client.Send(message);
						client.SendCompleted -= new SendCompletedEventHandler(SmtpClient_SendCompleted);
					}
					catch(Exception e)
					{
						evtLog.Log("Send e-mail error: " + e.Message);
						bResult = false;
					}
					finally
					{
						if( message != null )
						{
							message.Dispose();
							message = null;
						}
					}
				}
			}
			return bResult;
		}

		private void SmtpClient_SendCompleted(object sender, AsyncCompletedEventArgs e)
		{
			evtLog.Log("Notification email has been sent successfuly.");
		}

		/// <summary>
		/// Check current ip.
		/// If it is changed, update config data and write it to file,
		/// unless the notification e-mail failed: then the next check sends it again.
		/// </summary>
		public void CheckIP()
		{
			if( config != null && config.QueryURL.Length > 0 )
			{
				string IP;
				try
				{
					IP = GetIP(config.QueryURL);
				}
				catch( WebException e )
				{
					evtLog.Log("Query IP error: " + e.Message);
					return;
				}
				if( IP != config.ExternalIP )
				{
					evtLog.Log("External IP address changed to: " + IP);
					// A failed mail puts the previous address back, so the next check sees a
					// change again and retries the mail.
					string reportedIP = config.ExternalIP;
					config.ExternalIP = IP;
					if( SendMail() )
					{
						SetConfig();
					}
					else
					{
						config.ExternalIP = reportedIP;
					}
				}
			}
		}

		/// <summary>
		/// Get IP related configuration information from file "IpMon.xml".
		/// In default application directory, it checks "IpMon.xml" file.
		/// If it can't be read, default values are used.
		/// </summary>
		public void GetConfig()
		{
			// Only the first call reads the file. Defaults are set first so they remain whenever
			// reading fails. A file that is read replaces them, and attributes missing from it
			// leave the field initializer values.
			if( config == null )
			{
				config = new Configuration();
				config.Default();
				TextReader txtReader = null;
				XmlSerializer s = null;
				try
				{
					txtReader = new StreamReader(AppDataPath + "\\" + CONFIGFILE);
					s = new XmlSerializer(typeof(Configuration));
					config = (Configuration)s.Deserialize(txtReader);
				}
				catch( XmlException e )
				{
					evtLog.Log("Read XML error: " + e.Message);
				}
				catch( FileNotFoundException e )
				{
					evtLog.Log(AppDataPath + "\\" + CONFIGFILE + " not found. Using default values. " + e.Message);
				}
				catch( Exception e )
				{
					evtLog.Log("General error. Using default values. " + e.Message);
				}
				finally
				{
					if( txtReader != null )
					{
						txtReader.Close();
						txtReader.Dispose();
						txtReader = null;
					}
					s = null;
				}
			}
		}

		/// <summary>
		/// Store configuration data into XML file "IpMon.xml".
		/// </summary>
		public void SetConfig()
		{
			XmlSerializer s = null;
			TextWriter txtWriter = null;
			try
			{
				s = new XmlSerializer(typeof(Configuration));
				txtWriter = new StreamWriter(AppDataPath + "\\" + CONFIGFILE, false);
				XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
				// An empty prefix mapped to null keeps the xmlns:xsi and xmlns:xsd declarations
				// off the root element.
				ns.Add(String.Empty, null);
				s.Serialize(txtWriter, config, ns);
				txtWriter.Close();
				s = null;
			}
			// Catch any exceptions
			catch( XmlException e )
			{
				evtLog.Log("XML write settings error: " + e.ToString() + ", " + (e.InnerException != null ? e.InnerException.ToString() : String.Empty));
			}
			catch( Exception e )
			{
				evtLog.Log("XML Write settings error: " + e.ToString() + ", " + (e.InnerException != null ? e.InnerException.ToString() : String.Empty));
			}
		}

		/// <summary>
		/// <param name="url"> query url string</param>
		/// </summary>
		private string GetIP(string url)
		{
			WebClient client = new WebClient();
			string resultS = client.DownloadString(url);
			// Takes the first dotted quad in the page, each part 1 to 3 digits. A page without one
			// gives an empty string.
			string parsed = new Regex(@"\b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b").Match(resultS).Value;
			client.Dispose();
			return parsed;
		}
	}
}
