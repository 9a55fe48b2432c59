namespace MellaVio.UIcomp
{
	using System;
	using System.ComponentModel;
	using System.Globalization;

	/// <summary>
	/// Shows a password masked with '*'; the clear text is never given back.
	/// It converts nothing from text, so the password is only set with its editor.
	/// </summary>
	public class PasswordTypeConverter : TypeConverter
	{
		/// <summary>
		/// Only the length shows: "secret" appears as "******", and an empty password as an empty
		/// cell.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if( destinationType == typeof(string) && value is string )
				return new string('*', ((string)value).Length);
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
