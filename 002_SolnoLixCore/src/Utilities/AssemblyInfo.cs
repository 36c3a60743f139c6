using System;
using System.Reflection;
using SolnoLix.Core.Extensions;

namespace SolnoLix.Core.Utilities
{
	/// <summary>
	/// Describes additional information about an assembly beyond what is available in
	/// the <see cref="System.Reflection.AssemblyName"/> class.
	/// </summary>
	public sealed class AssemblyInfo
	{
		private Assembly source;

		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <value>
		/// The title.
		/// </value>
		public string Title
		{
			get
			{
				var attribute = source.GetCustomAttribute<AssemblyTitleAttribute>();
				return (attribute == null) ? string.Empty : attribute.Title;
			}
		}

		/// <summary>
		/// Gets the product.
		/// </summary>
		/// <value>
		/// The product.
		/// </value>
		public string Product
		{
			get
			{
				var attribute = source.GetCustomAttribute<AssemblyProductAttribute>();
				return (attribute == null) ? string.Empty : attribute.Product;
			}
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>
		/// The description.
		/// </value>
		public string Description
		{
			get
			{
				var attribute = source.GetCustomAttribute<AssemblyDescriptionAttribute>();
				return (attribute == null) ? string.Empty : attribute.Description;
			}
		}

		/// <summary>
		/// Gets the company.
		/// </summary>
		/// <value>
		/// The company.
		/// </value>
		public string Company
		{
			get
			{
				var attribute = source.GetCustomAttribute<AssemblyCompanyAttribute>();
				return (attribute == null) ? string.Empty : attribute.Company;
			}
		}

		/// <summary>
		/// Gets the copyright.
		/// </summary>
		/// <value>
		/// The copyright.
		/// </value>
		public string Copyright
		{
			get
			{
				var attribute = source.GetCustomAttribute<AssemblyCopyrightAttribute>();
				return (attribute == null) ? string.Empty : attribute.Copyright;
			}
		}

		/// <summary>
		/// Gets the assembly version.
		/// </summary>
		/// <value>
		/// The assembly version.
		/// </value>
		public Version AssemblyVersion
		{
			get
			{
				return source.GetName().Version;
			}
		}

		/// <summary>
		/// Gets the file version.
		/// </summary>
		/// <value>
		/// The file version.
		/// </value>
		public Version FileVersion
		{
			get
			{
				var attribute = source.GetCustomAttribute<AssemblyFileVersionAttribute>();
				return (attribute == null) ? AssemblyVersion : new Version(attribute.Version);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AssemblyInfo"/> class.
		/// </summary>
		/// <param name="source">The source.</param>
		public AssemblyInfo(Assembly source)
		{
			this.source = source;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AssemblyInfo"/> class.
		/// </summary>
		/// <param name="type">The type whose assembly is to be inspected.</param>
		public AssemblyInfo(Type type)
		{
			source = type.Assembly;
		}
	}
}
