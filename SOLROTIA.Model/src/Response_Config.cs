/*
 * One configuration record inside a Response, tying codes, package and license data to a license
 * GUID. The integer codes start at -1 and EndDate at DateTime.MinValue instead of zero, while
 * RequestSLNumber, the enum fields and the strings keep their type defaults.
 */
using System;
using SOLROTIA.Common;

namespace SOLROTIA.Model
{
	/// <summary>
	/// Summary description for Config.
	/// </summary>
	[Serializable()]
	public class Response_Config
	{
        public int ConfigCode = -1;
        public int DomainCode = -1;
        public int GroupCode = -1;
        public int CustomerCode = -1;
        public int ProductNumber = -1;
        public Guid CustomerProductLicenseGUID;
       
        public string OldPackageCode;
        public string PackageCode;
        public string FingerPrint;
        
        public LicenseType License;
        public DateTime EndDate = DateTime.MinValue;
        
        public int RequestSLNumber;
        public RequestTypeSL RequestSLType;
        public CustomerRequestType CustomerRequestType;
        public string HeadQuarter;
	}
}
