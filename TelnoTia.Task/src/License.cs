/*
 * Plain data holders for a license, with no behaviour. License carries Message, CodCli, RagSoc and
 * an EndDate, plus lists of modules, services and counters. Each entry has a Prog number and a
 * Desc. A module adds a Level, an NrWS count and a From–To date range. A service adds an Enabled
 * flag, and a counter adds an integer Value.
 */
using System;
using System.Collections.Generic;
using TelnoTia.Model;

namespace TelnoTia.Task
{
    public class License
    {
        public string Message { set; get; }
        public int CodCli { set; get; }
        public string RagSoc { set; get; }
        public List<LicenseModule> Modules { set; get; }
        public List<LicenseService> Services { set; get; }
        public List<LicenseCounter> Counters { set; get; }
        public DateTime EndDate { set; get; }
    }

    public class LicenseModule
    {
        public int Prog { set; get; }
        public string Desc { set; get; }
        public int Level { set; get; }
        public int NrWS { set; get; }
        public DateTime From { set; get; }
        public DateTime To { set; get; }
    }

    public class LicenseService
    {
        public int Prog { set; get; }
        public string Desc { set; get; }
        public bool Enabled { set; get; }
    }

    public class LicenseCounter
    {
        public int Prog { set; get; }
        public string Desc { set; get; }
        public int Value { set; get; }
    }
}
