/*
 * Module limits per configuration; an untouched record has level 0, zero counts and a validity
 * span from DateTime.MinValue to DateTime.MaxValue, so it covers every date.
 */
using System;

namespace SOLROTIA.Model
{
	[Serializable()]
	public class Response_ModuleDetail
	{
		public int ConfigCode = -1;
		public int Progressive = -1;
		public string ModuleCode;
        public byte LevelNumber = 0;
        public short WSNumber = 0;
        public short DocNumber = 0;
        public DateTime ValidFrom = DateTime.MinValue;
        public DateTime ValidTo = DateTime.MaxValue;
	}
}
