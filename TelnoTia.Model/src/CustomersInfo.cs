/*
 * Describes one customer as a list entry: code, company name, whether it is a group, address, zip,
 * city, province, VAT and fiscal codes, and telephone and fax each split into prefix and number.
 * Every settable property wraps a field with no validation. Version is read-only and returns a
 * fixed string.
 */
namespace TelnoTia.Model
{
	using System;
	using SOLROTIA.Common.Data;
	using SOLROTIA.Common;

	/// <summary>
	/// Descrizione di riepilogo per CustomersInfo.
	/// </summary>
	public class CustomersInfo
	{
		private int customerCode;
		private string companyName;
		/// <summary>
		/// Set on its own; this class holds no group code to tie it to.
		/// </summary>
		private bool isGroup;
		private string address, numAddress;
		private string zipCode;
		private string city;
		private string province, vat;
		/// <summary>
		/// Prefixes are kept apart from the numbers, and nothing here joins them, so the caller has
		/// to assemble a full number.
		/// </summary>
		private string prefixTelephone, telephone, prefixFax, fax, eMail;
		private string fiscalCode;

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

		public string CompanyName
		{
			set
			{
				this.companyName = value;
			}
			get
			{
				return companyName;
			}
		}
		public bool IsGroup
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

		public string Address
		{
			set
			{
				this.address = value;
			}
			get
			{
				return address;
			}
		}

		public string NumAddress
		{
			set
			{
				this.numAddress = value;
			}
			get
			{
				return numAddress;
			}
		}

		public string ZIPCode
		{
			set
			{
				this.zipCode = value;
			}
			get
			{
				return zipCode;
			}
		}

		public string City
		{
			set
			{
				this.city = value;
			}
			get
			{
				return city;
			}
		}

		public string Province
		{
			set
			{
				this.province = value;
			}
			get
			{
				return province;
			}
		}

		public string VAT
		{
			set
			{
				this.vat = value;
			}
			get
			{
				return vat;
			}
		}

		public string PrefixTelephone
		{
			set
			{
				this.prefixTelephone = value;
			}
			get
			{
				return prefixTelephone;
			}
		}

		public string Telephone
		{
			set
			{
				this.telephone = value;
			}
			get
			{
				return telephone;
			}
		}
		
		public string PrefixFax
		{
			set
			{
				this.prefixFax = value;
			}
			get
			{
				return prefixFax;
			}
		}
		
		public string Fax
		{
			set
			{
				this.fax = value;
			}
			get
			{
				return fax;
			}
		}
		
		public string EMail
		{
			set
			{
				this.eMail = value;
			}
			get
			{
				return eMail;
			}
		}
		
		/// <summary>
		/// Has no setter and no backing field, so it is the same for every instance and cannot be
		/// changed through an object.
		/// </summary>
		public string Version
		{
			get
			{
				return "03.00.00";
			}
		}

		public string FiscalCode
		{
			set
			{
				this.fiscalCode = value;
			}
			get
			{
				return fiscalCode;
			}
		}
	}
}
