/*
 * Serializable code-and-name pair that Methods.SerializePackages and DeserializePackages carry as
 * a list; both values stay null until set.
 */
using System;

namespace SOLROTIA.Model
{
    [Serializable]
    public class Package
    {
        private string packageCode;
        private string packageName;

        public string PackageCode
        {
            get { return packageCode; }
            set { packageCode = value; }
        }

        public string PackageName
        {
            get { return packageName; }
            set { packageName = value; }
        }
    }
}
