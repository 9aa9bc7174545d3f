using System;
using SOLROTIA.Common;

namespace SOLROTIA.Model
{
	/// <summary>
	/// Summary description for Flag.
	/// </summary>
	[Serializable()]
	public class Response_Flag
	{
		public string PackageCode;
		public int Progressive;
		public FlagType CodeType;
        /// <summary>
        /// Description starts empty rather than null, unlike PackageCode.
        /// </summary>
        public string Description = string.Empty;
	}
}
