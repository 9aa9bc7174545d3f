/*
 * Enabled flag of one service code within a configuration; IsEnabled is false unless set.
 */
using System;

namespace SOLROTIA.Model
{
	[Serializable()]
	public class Response_ServiceDetail
	{
		public int ConfigCode = -1;
		public int Progressive = -1;
		public string ServiceCode;
		public bool IsEnabled = false;
	}
}
