namespace MellaVio.Common.Util
{
	using System;
	using System.Runtime.InteropServices;

	public class NetUtil
	{
		/// Member variables
		public static bool NetFailed = false;

		// connection check
		[DllImport("wininet.dll")]
		private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

		public NetUtil()
		{}

		/// <summary>
		/// <param name="val"> value to check</param>
		/// <param name="min"> minimum (inclusive)</param>
		/// <param name="max"> maximum (inclusive)</param>
		/// </summary>
		static private bool MinMax(int val, int min, int max)
		{
			return (val >= min && val <= max);
		}

		/// <summary>
		/// <param name="strarr"> string array to check</param>
		/// <param name="maxstring"> Maximum strlen of string to check</param>
		/// </summary>
		public static bool ValidEmail(string[] strarr, int maxstring)
		{
			// An empty array gives true.
			bool Valid = true;
			foreach( string str in strarr )
			{
				if( !ValidEmail(str, maxstring) )
				{
					Valid = false;
					break;
				}
			}
			return Valid;
		}

		/// <summary>
		/// <param name="str"> string to check</param>
		/// <param name="maxstring"> Maximum strlen of string to check</param>
		/// </summary>
		public static bool ValidEmail(string str, int maxstring)
		{
			// The rules are: length from 3 to maxstring, exactly one '@', neither first nor last,
			// and no two dots in a row or a dot at the end. '_' is allowed only before '@' and '-'
			// only after it. IsLetterOrDigit also accepts non-ASCII letters. A null str throws.
			bool Valid = false;

			if( MinMax(str.Length, 3, maxstring) )
			{
				int atpos = str.IndexOf('@');
				if( MinMax(atpos, 1, str.Length - 2) )
				{
					int count = 0;
					char ch = '.';
					bool inLocalPart = true;
					bool isDot = false;
					System.CharEnumerator ce = str.GetEnumerator();
					while( ce.MoveNext() )
					{
						ch = ce.Current;

						if( ch == '@' )
						{
							count++;
							inLocalPart = false;
							if( count > 1 )
							{Valid = false; break;}
						}
						if( !( Char.IsLetterOrDigit(ch) || ch.Equals('@') || 
							(!isDot && ch.Equals('.')) || (!inLocalPart && ch.Equals('-')) || (inLocalPart && ch.Equals('_'))
							) || Char.IsWhiteSpace(ch) )
						{
							Valid = false;
							break;
						}
						isDot = ch.Equals('.');
						Valid = true;
					}
					if( Valid )
					{
						Valid = !ch.Equals('.');
					}
				}
			}
			return Valid;
		}

		public static bool IsInternetConnected()
		{
			int connDesc; // must have
			// The wininet signature requires the out argument even though its value is unused.
			return InternetGetConnectedState(out connDesc, 0);
		}
	}
}
