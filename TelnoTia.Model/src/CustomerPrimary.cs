/*
 * Holds the primary customer's registry details: company name, address parts, contacts, tax and
 * fiscal codes, request type, secret code and last sync date. Every setter stores its value as
 * given except Fax, which can carry a sync date after a pipe and splits it off into LastSyncDate.
 * Because of that, assigning Fax can overwrite LastSyncDate. The order in which the two are set
 * therefore decides which value survives.
 */
namespace TelnoTia.Model
{
	using System;
	using SOLROTIA.Common.Data;
	using SOLROTIA.Common;	

	/// <summary>
	/// Descrizione di riepilogo per CustomerPrimary.
	/// </summary>
	public class CustomerPrimary
	{
		private int customerCode, productNumber;
		private string companyName;
		private string address, numAddress, city, cap, province, country, telephon, fax, eMail;
		private string partitaIVA;
		private string fingerPrint;
		private CustomerRequestType customerRequestType;
		private string secretCode;
		private string headQuarter;
		private string fiscalCode;
		/// <summary>
		/// Filled either directly through LastSyncDate or as a side effect of the Fax setter.
		/// </summary>
		private string lastSyncDate;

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

		public string CAP
		{
			set
			{
				this.cap = value;
			}
			get
			{
				return cap;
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

		public string Country
		{
			set
			{
				this.country = value;
			}
			get
			{
				return country;
			}
		}

		public string Telephon
		{
			set
			{
				this.telephon = value;
			}
			get
			{
				return telephon;
			}
		}

		/// <summary>
		/// Splits on '|': for "A|B " the field gets "A" and LastSyncDate gets "B", and only that
		/// second part is trimmed. Parts after the second are dropped. A value with no pipe, a null
		/// or an empty string is stored whole, and LastSyncDate keeps its previous value.
		/// </summary>
		public string Fax
		{
			set
			{
				if(!string.IsNullOrEmpty(value))
				{
					string[] fax_ = value.Split('|');

					if(fax_.Length > 1)
					{
						this.fax = fax_[0];
						this.LastSyncDate = fax_[1].Trim();
					}
					else
					{
						this.fax = value;
					}
				}
				else
				{
					this.fax = value;
				}
			}
			// Returns only the fax part, so reading Fax and assigning it back does not restore the
			// sync date.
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

		public string PartitaIVA
		{
			set
			{
				this.partitaIVA = value;
			}
			get
			{
				return partitaIVA;
			}
		}

		public string FingerPrint
		{
			set
			{
				this.fingerPrint = value;
			}
			get
			{
				return fingerPrint;
			}
		}

		public CustomerRequestType CustomerType
		{
			set
			{
				this.customerRequestType = value;
			}
			get
			{
				return customerRequestType;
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

		public string HeadQuarter
		{
			set
			{
				this.headQuarter = value;
			}
			get
			{
				return headQuarter;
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
		
		public string LastSyncDate
		{
			set
			{
				this.lastSyncDate = value;
			}
			get
			{
				return lastSyncDate;
			}
		}
	}
}
