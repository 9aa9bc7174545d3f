/*
 * Counter value for one configuration and progressive number; every numeric field starts at -1
 * until set.
 */
using System;

namespace SOLROTIA.Model
{
	[Serializable()]
	public class Response_CounterDetail
	{
		public int ConfigCode = -1;
		public int Progressive = -1;
		public string CounterCode;
		public short CounterValue = -1;
	}
}
