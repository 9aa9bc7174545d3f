/*
 * Describes one licensed module entry: the keys linking domain, group, customer, license GUID,
 * package and product, the module's code, description and level, workstation totals and busy
 * count, document totals, used count and unit, a validity period, a group flag and a progressive
 * number. Each property stores and returns its field with no checks, so ranges and date order are
 * left to the code that fills it.
 */
namespace TelnoTia.Model
{
	using System;
	using SOLROTIA.Common.Data;
	using SOLROTIA.Common;

	/// <summary>
	/// Descrizione di riepilogo per ModulesInfo.
	/// </summary>
	public class ModulesInfo
	{
		private int domainCode;
		private int groupCode;
		private int customerCode;
		private Guid customerProductLicenseGUID;
		private string packageCode, productCode;
		private LicenseType license;
		private string moduleCode;
		private string moduleDescription;
		private int level;
		/// <summary>
		/// WSNumberBusy is set independently of WSNumber, and no setter compares the two.
		/// </summary>
		private int wsNumber, wsNumberBusy;
		private int docNumber;
		private string docNumberUM;
		/// <summary>
		/// Both default to DateTime.MinValue when unset, and ValidTo is not checked against
		/// ValidFrom.
		/// </summary>
		private DateTime validFrom, validTo;
		private bool isGroup;
		/// <summary>
		/// Stored as given; no code here assigns or increments it.
		/// </summary>
		private int progressivo;
		/// <summary>
		/// Kept apart from docNumber and docNumberUM, and neither setter updates the other.
		/// </summary>
		private int docNumberUsed;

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

		public string ModuleCode
		{
			set
			{
				this.moduleCode = value;
			}
			get
			{
				return moduleCode;
			}
		}

		public string ModuleDescription
		{
			set
			{
				this.moduleDescription = value;
			}
			get
			{
				return moduleDescription;
			}
		}

		/// <summary>
		/// Any int is accepted; the class defines no valid range.
		/// </summary>
		public int Level
		{
			set
			{
				this.level = value;
			}
			get
			{
				return level;
			}
		}

		public int WSNumber
		{
			set
			{
				this.wsNumber = value;
			}
			get
			{
				return wsNumber;
			}
		}

		public int WSNumberBusy
		{
			set
			{
				this.wsNumberBusy = value;
			}
			get
			{
				return wsNumberBusy;
			}
		}

		public int DocNumber
		{
			set
			{
				this.docNumber = value;
			}
			get
			{
				return docNumber;
			}
		}

		public string DocNumberUM
		{
			set
			{
				this.docNumberUM = value;
			}
			get
			{
				return docNumberUM;
			}
		}

		public DateTime ValidFrom
		{
			set
			{
				this.validFrom = value;
			}
			get
			{
				return validFrom;
			}
		}

		public DateTime ValidTo
		{
			set
			{
				this.validTo = value;
			}
			get
			{
				return validTo;
			}
		}

		/// <summary>
		/// Named IsGroup here, while DomainInfo exposes its matching flag as IsGroupBoss.
		/// </summary>
		public bool IsGroup
		{
			set
			{
				this.isGroup = value;
			}
			get
			{
				return isGroup;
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

		public int DocNumberUsed
		{
			set
			{
				this.docNumberUsed = value;
			}
			get
			{
				return docNumberUsed;
			}
		}
	}
}
