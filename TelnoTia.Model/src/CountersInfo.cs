/*
 * Carries one counter reading for a licensed product: the owner keys (domain, group, customer,
 * license GUID, package, product and license type), the counter's code and description, and its
 * value with its unit. Each property wraps a field with no checks, so whatever the caller stores
 * is returned unchanged.
 */
namespace TelnoTia.Model
{
	using System;
	using SOLROTIA.Common.Data;
	using SOLROTIA.Common;

	/// <summary>
	/// Descrizione di riepilogo per CountersInfo.
	/// </summary>
	public class CountersInfo
	{
		private int domainCode;
		private int groupCode;
		private int customerCode;
		private Guid customerProductLicenseGUID;
		private string packageCode, productCode;
		private LicenseType license;
		private string counterCode;
		private string counterDescription;
		/// <summary>
		/// Shares its name with the setter's implicit value parameter, so the Value property must
		/// qualify it with this. to reach the field.
		/// </summary>
		private int value;
		private string valueUM;
		/// <summary>
		/// Stored and returned as given; no code in this class sets or increments it.
		/// </summary>
		private int progressivo;

		public int DomainCode
		{
			set
			{
				this.domainCode = value;
			}
			get
			{
				return domainCode;
			}
		}

		public int GroupCode
		{
			set
			{
				this.groupCode = value;
			}
			get
			{
				return groupCode;
			}
		}

		public int CustomerCode
		{
			set
			{
				this.customerCode = value;
			}
			get
			{
				return customerCode;
			}
		}

		public Guid CustomerProductLicenseGUID
		{
			set
			{
				this.customerProductLicenseGUID = value;
			}
			get
			{
				return customerProductLicenseGUID;
			}
		}

		public string PackageCode
		{
			set
			{
				this.packageCode = value;
			}
			get
			{
				return packageCode;
			}
		}

		public string ProductCode
		{
			set
			{
				this.productCode = value;
			}
			get
			{
				return productCode;
			}
		}

		public LicenseType License
		{
			set
			{
				this.license = value;
			}
			get
			{
				return license;
			}
		}

		public string CounterCode
		{
			set
			{
				this.counterCode = value;
			}
			get
			{
				return counterCode;
			}
		}

		public string CounterDescription
		{
			set
			{
				this.counterDescription = value;
			}
			get
			{
				return counterDescription;
			}
		}

		public int Value
		{
			set
			{
				// Without this. the assignment would write the parameter to itself and leave the
				// field unset.
				this.value = value;
			}
			get
			{
				return this.value;
			}
		}

		public string ValueUM
		{
			set
			{
				this.valueUM = value;
			}
			get
			{
				return valueUM;
			}
		}

		public int Progressivo
		{
			set
			{
				this.progressivo = value;
			}
			get
			{
				return this.progressivo;
			}
		}
	}
}
