/*
 * Result shapes returned by LicenseManager. LicenseXML carries the customer fields and the enabled
 * products. Each LicenseProductXML carries catalogue names, output file names and its detail list,
 * and each detail pairs a Key with a typed Value.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using TelnoTia.Model;

namespace TelnoTia.Task
{
    public class LicenseXML
    {
        public string Message { set; get; }
        public int CodCli { set; get; }
        public string RagSoc { set; get; }
        public DateTime EndDate { set; get; }

        public List<LicenseProductXML> Products { set; get; }

    }

    public class LicenseProductXML
    {
        public string Family { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
        public string FileNameLegacy { get; set; }
        public List<LicenseProductsDetailXML> Details { get; set; }

    }
    public class LicenseProductsDetailXML 
    {
        /// <summary>
        /// Only code in this assembly can set Key; GetFunctions fills it from the propertyGrid key
        /// column.
        /// </summary>
        public string Key { get; internal set; }
        public string Description { get; set; }
        /// <summary>
        /// Holds a string, bool, int or DateTime depending on the detail's type, or null for an
        /// unlisted type.
        /// </summary>
        public object Value { get; set; }
        public string DescriptionSOLROTIA { get; set; }
    }



}
