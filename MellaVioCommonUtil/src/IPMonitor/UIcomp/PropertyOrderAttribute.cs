namespace MellaVio.UIcomp
{
	using System;

	/// <summary>
	/// Order of a property in the property grid.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class PropertyOrderAttribute : Attribute
	{
		/// <summary>
		/// Configuration numbers its properties in steps of ten, so 61 to 63 fit between 60 and 70.
		/// </summary>
		private int order;

		public int Order { get { return order; } }

		public PropertyOrderAttribute(int _order)
		{
			order = _order;
		}
	}
}
