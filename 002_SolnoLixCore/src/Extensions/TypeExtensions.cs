using System;

namespace SolnoLix.Core.Extensions
{
	/// <summary>
	/// Extensions for <see cref="Type"/>.
	/// </summary>
	public static class TypeExtensions
	{
		/// <summary>
		/// Determines whether the type is a numeric primitive (an integer, floating-point or decimal type).
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns><c>true</c> if the type is numeric; otherwise, <c>false</c>.</returns>
		public static bool IsNumeric(this Type type)
		{
			if (type.IsEnum)
				return false;

			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Byte:
				case TypeCode.SByte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return true;
				default:
					return false;
			}
		}
	}
}
