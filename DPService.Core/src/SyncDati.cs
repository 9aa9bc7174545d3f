/*
 * Holds a timestamp, a fixed maximum and three settable integer counts; construction stamps the
 * current local time and sets the maximum to 4, and the class never compares the counts with that
 * maximum.
 */
using System;

namespace DPService
{
	public class SyncDati
    {
        private int nrMax;
        private DateTime syncDate;

        /// <summary>
        /// These three counts start at 0 because the constructor leaves them unassigned.
        /// </summary>
        private int nrSetS;
        private int nrSetPH;
        private int nrSetC;

        public SyncDati()
		{
            syncDate = DateTime.Now;
            nrMax = 4;
		}

        /// <summary>
        /// With no setter, every instance reports 4 for its whole lifetime.
        /// </summary>
        public int NrMax
        {
            get 
            {
                return nrMax;
            }
        }

        public DateTime SyncDate
        {
            get 
            {
                return syncDate;
            }
            set 
            {
                syncDate = value;
            }
        }

        public int NrSetS
        {
            get 
            {
                return nrSetS;
            }
            set 
            {
                nrSetS = value;
            }
        }

        public int NrSetPH
        {
            get 
            {
                return nrSetPH;
            }
            set 
            {
                nrSetPH = value;
            }
        }

        public int NrSetC
        {
            get 
            {
                return nrSetC;
            }
            set 
            {
                nrSetC = value;
            }
        }
	}
}
