/*
 * Describes one licensed domain entry: the keys linking domain, group, customer, license GUID,
 * package and product, their descriptions, the license type and end date, a request count and
 * type, and a secret code. Each property stores and returns its field with no checks or side
 * effects. Codes and their matching descriptions sit in separate fields, so nothing here keeps
 * them consistent.
 */
namespace TelnoTia.Model
{
	using System;
	using SOLROTIA.Common.Data;
	using SOLROTIA.Common;

	/// <summary>
	/// Descrizione di riepilogo per DomainInfo.
	/// </summary>
	public class DomainInfo
	{
		private int domainCode;
		private int groupCode;
		private int customerCode;
		/// <summary>
		/// A value type, so an unset entry still holds a default GUID rather than null.
		/// </summary>
		private Guid customerProductLicenseGUID;
		private string productCode, packageCode;
		private int productNumber;
		private string domainDescription, customerDescription, packageDescription, productDescription, groupDescription;
		/// <summary>
		/// Backs the IsGroupBoss property; the field and property names differ, so search for both
		/// when tracing uses.
		/// </summary>
		private bool isGroup;
		/// <summary>
		/// Left at DateTime.MinValue when never assigned, since DateTime is a value type.
		/// </summary>
		private DateTime endDate;
		private LicenseType license;
		private int requestSLNumber;
		private RequestTypeSL requestSLType;
		private string secretCode;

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

		public int ProductNumber
		{
			set
			{
				this.productNumber = value;
			}
			get
			{
				return productNumber;
			}
		}

		public string DomainDescription
		{
			set
			{
				this.domainDescription = value;
			}
			get
			{
				return domainDescription;
			}
		}

		public string CustomerDescription
		{
			set
			{
				this.customerDescription = value;
			}
			get
			{
				return customerDescription;
			}
		}

		public string PackageDescription
		{
			set
			{
				this.packageDescription = value;
			}
			get
			{
				return packageDescription;
			}
		}

		public string ProductDescription
		{
			set
			{
				this.productDescription = value;
			}
			get
			{
				return productDescription;
			}
		}

		public string GroupDescription
		{
			set
			{
				this.groupDescription = value;
			}
			get
			{
				return groupDescription;
			}
		}

		/// <summary>
		/// Exposes the isGroup field under a different name, while ModulesInfo and CustomersInfo
		/// expose their own flags as IsGroup.
		/// </summary>
		public bool IsGroupBoss
		{
			set
			{
				this.isGroup = value;
			}
			get
			{
				return this.isGroup;
			}
		}

		public DateTime EndDate
		{
			set
			{
				this.endDate = value;
			}
			get
			{
				return endDate;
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

		/// <summary>
		/// Stored independently of RequestSLType; the class does not link the count to the type.
		/// </summary>
		public int RequestSLNumber
		{
			set
			{
				this.requestSLNumber = value;
			}
			get
			{
				return requestSLNumber;
			}
		}

		public RequestTypeSL RequestSLType
		{
			set
			{
				this.requestSLType = value;
			}
			get
			{
				return requestSLType;
			}
		}

		public string SecretCode
		{
			set
			{
				this.secretCode = value;
			}
			get
			{
				return secretCode;
			}
		}
	}
}
