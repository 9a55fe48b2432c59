/*
 * Holds the IP monitor's settings, which are read and written as XML attributes by XmlSerializer
 * and edited in a property grid. The SMTP server, login ID and password are kept in their fields
 * only as Crypto.Encrypt output: the serialized SMTPServerAddress, UserID and Password properties
 * pass that ciphertext through unchanged and are hidden from the grid, while the matching UI
 * properties are skipped by XML and encrypt on set and decrypt on get. Default() fills every field
 * except the external IP and should run before the UI getters are read, since they call Length on
 * their fields.
 */
namespace MellaVio.Common.Util.IPMonitor
{
	using System;
	using System.Xml;
	using System.Xml.Serialization;
	using System.ComponentModel;
	using System.Drawing.Design;
	using MellaVio.Common.Util;
	using MellaVio.UIcomp;

	[XmlRoot]
	public class Configuration
	{
		/// <summary>
		/// The numeric prefixes make the grid's alphabetical category order match the intended
		/// order.
		/// </summary>
		const string GridCategory01 = "1. IP Configuration";
		const string GridCategory02 = "2. Email Configuration";
		const string GridCategory03 = "3. Etc.";
		private const string DefaultQueryURL = "http://checkip.dyndns.org/";
		private const string DefaultToEmail = "someone@somewhere.com";
		private const string DefaultFromEmail = "server@somewhere.com";
		private const string DefaultEmailSubject = "My IP address has been changed.";
		private const string DefaultSMTPServerAddress = "127.0.0.1";
		private const Int32 DefaultSMTPTimeout = 60;
		private const Int32 DefaultSMTPPort = 25;
		private const bool DefaultSMTPSSL = false;
		private const Int32 DefaultPollingMinutes = 60;
		private const string DefaultUserID = "My email server ID";
		private const string DefaultPassword = "My email server password";

		string _QueryURL;
		string _ToEmail;
		string _FromEmail;
		string _EmailSubject;
		string _SMTPServerAddress;
		string _ExternalIP;
		/// <summary>
		/// XmlSerializer leaves out attributes whose value equals their DefaultValue, so a loaded
		/// file may lack them; these initializers then supply the value, e.g. a port of 25 is not
		/// written and reads back as 25.
		/// </summary>
		int _SMTPTimeout = DefaultSMTPTimeout, _SMTPPort = DefaultSMTPPort, _PollingMinutes = DefaultPollingMinutes;
		bool _SMTPEnableSSL;
		// for email server authentication
		string _UserID, _Password;

		// UI view configuration
		[PropertyOrder(10)]
		[Category(GridCategory01)]
		[XmlAttribute, DisplayName("Query URL")]
		[Description("URL to verify your external IP address. Default URL is http://checkip.dyndns.org/")]
		public string QueryURL { get { return _QueryURL; } set { _QueryURL = value; } }

		/// <summary>
		/// ReadOnly only blocks editing in the grid; the value is still serialized, so the last
		/// reported address survives a restart and is what a newly fetched address is compared
		/// against.
		/// </summary>
		[PropertyOrder(20)]
		[Category(GridCategory01)]
		[XmlAttribute, DisplayName("Current IP Address"), ReadOnly(true)]
		[Description("Your current external IP address.")]
		public string ExternalIP { get { return _ExternalIP; } set { _ExternalIP = value; } }

		[PropertyOrder(30)]
		[Category(GridCategory02)]
		[XmlAttribute, DisplayName("Email To")]
		[Description("Email address to send notification of your IP address change. You can specify multiple email addresses like 'someone1@somewhere.com;someone2@elsewhere.com'.")]
		public string ToEmail { get { return _ToEmail; } set { _ToEmail = value; } }

		[PropertyOrder(40)]
		[Category(GridCategory02)]
		[XmlAttribute, DisplayName("Email From")]
		[Description("Email address of sender. The notification email will be sent with this email address.")]
		public string FromEmail { get { return _FromEmail; } set { _FromEmail = value; } }

		[PropertyOrder(50)]
		[Category(GridCategory02)]
		[XmlAttribute, DisplayName("Email Subject")]
		public string EmailSubject { get { return _EmailSubject; } set { _EmailSubject = value; } }

		/// <summary>
		/// An empty string is stored as-is instead of being encrypted, and the getter returns empty
		/// without decrypting it, so clearing the field round-trips cleanly.
		/// </summary>
		[PropertyOrder(60)]
		[Category(GridCategory02)]
		[XmlIgnore, DisplayName("SMTP Server"), Browsable(true)]
		[Description("Email server IP address or internet domain address. (ex). '123.45.210.99' or 'myemail.myemailserver.com'")]
		public string UISMTPServerAddress { get { if( _SMTPServerAddress.Length != 0 ) return Decode(_SMTPServerAddress);
			return string.Empty;} set {_SMTPServerAddress = value.Length == 0 ? string.Empty : Encode(value);} }

		/// <summary>
		/// Carries the ciphertext to and from the XML file; assigning plain text here would make
		/// UISMTPServerAddress fail to decode it.
		/// </summary>
		[XmlAttribute, Browsable(false)]
		public string SMTPServerAddress { get { return _SMTPServerAddress; } set { _SMTPServerAddress = value; } }

		[PropertyOrder(61)]
		[Category(GridCategory02)]
		[XmlAttribute, DisplayName("SMTP Timeout"), DefaultValue(DefaultSMTPTimeout)]
		[Description("SMTP server timeout for seconds (default=60 seconds).")]
		public Int32 SMTPTimeout { get { return _SMTPTimeout; } set { _SMTPTimeout = value; } }

		[PropertyOrder(62)]
		[Category(GridCategory02)]
		[XmlAttribute, DisplayName("SMTP Port"), DefaultValue(DefaultSMTPPort)]
		[Description("SMTP sever port (default = 25).")]
		public Int32 SMTPPort { get { return _SMTPPort; } set { _SMTPPort = value; } }
		
		[PropertyOrder(63)]
		[Category(GridCategory02)]
		[XmlAttribute, DisplayName("Enable SSL"), DefaultValue(DefaultSMTPSSL)]
		[Description("Enable or disable SSL (default = No).")]
		public bool SMTPEnableSSL { get { return _SMTPEnableSSL; } set { _SMTPEnableSSL = value; } }

		[PropertyOrder(70)]
		[Category(GridCategory02)]
		[XmlIgnore, DisplayName("SMTP Server Login ID"), Browsable(true)]
		[Description("Email server login ID. SMTP based email server has login ID. This ID can be used to authorize email send/receiving activities.")]
		public string UIUserID { get { if( _UserID.Length != 0 ) return Decode(_UserID);
			return string.Empty;} set {_UserID = value.Length == 0 ? string.Empty : Encode(value);} }

		[XmlAttribute, Browsable(false)]
		public string UserID { get { return _UserID; } set { _UserID = value; } }

		/// <summary>
		/// The password editor and converter come from the UI library and control how the grid
		/// shows and edits this value.
		/// </summary>
		[PropertyOrder(80)]
		[Category(GridCategory02)]
		[XmlIgnore, DisplayName("Email Password"), Browsable(true)]
		[Description("Email server login password.")]
		[Editor(typeof(PasswordUITypeEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(PasswordTypeConverter))]
		[PasswordPropertyText(true)]
		public string UIPassword { get { if( _Password.Length != 0 ) return Decode(_Password);
			return string.Empty;} set {_Password = value.Length == 0 ? string.Empty : Encode(value);} }
		
		[XmlAttribute, Browsable(false)]
		public string Password { get { return _Password; } set { _Password = value; } }

		/// <summary>
		/// Read-only in the grid, yet still serialized with its default of 60.
		/// </summary>
		[PropertyOrder(90)]
		[Category(GridCategory03)]
		[XmlAttribute, DisplayName("Polling Minutes"), DefaultValue(DefaultPollingMinutes)]
		[ReadOnly(true)]
		[Description("Reserved. Not used currently.")]
		public int PollingMinutes { get { return _PollingMinutes; } set { _PollingMinutes = value; } }

		/// <summary>
		/// Default values
		/// </summary>
		public void Default()
		{
			// _ExternalIP is not set here, so it stays null until a file supplies it or a check
			// stores a new address.
			_QueryURL = Configuration.DefaultQueryURL;
			_ToEmail = Configuration.DefaultToEmail;
			_FromEmail = Configuration.DefaultFromEmail;
			_EmailSubject = Configuration.DefaultEmailSubject;
			// Defaults go through Encode so these fields hold ciphertext just as a loaded file
			// would, keeping the UI getters' Decode calls valid.
			_SMTPServerAddress = Encode(Configuration.DefaultSMTPServerAddress);
			_SMTPPort = Configuration.DefaultSMTPPort;
			_SMTPTimeout = Configuration.DefaultSMTPTimeout;
			_SMTPEnableSSL = Configuration.DefaultSMTPSSL;
			_PollingMinutes = Configuration.DefaultPollingMinutes;
			_UserID = Encode(Configuration.DefaultUserID);
			_Password = Encode(Configuration.DefaultPassword);
		}

		/// <summary>
		/// Delegates to Crypto, whose key material is fixed, so any stored ciphertext decodes on
		/// any machine running the same build.
		/// </summary>
		private string Encode(string str)
		{
			return Crypto.Encrypt(str);
		}

		/// <summary>
		/// Expects Base64 text produced by Encode; other input fails inside Crypto.Decrypt with an
		/// exception rather than returning a value.
		/// </summary>
		private string Decode(string str)
		{
			return Crypto.Decrypt(str);
		}
	}
}
