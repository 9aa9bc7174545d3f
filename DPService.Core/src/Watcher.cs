/*
 * Declares three enumerations for a mode, a leap indicator and a stratum; none assigns explicit
 * values, so members count up from zero, and Alarm, for example, is 3.
 */
using DPService.Model;
using SOLROTIA.Common;

namespace DPService
{
    public enum _Mode
    {
        SymmetricActive,
        SymmetricPassive,
        Client,
        Server,
        Broadcast,
        Unknown
    }

    public enum _LeapIndicator
    {
        //No warning
        NoWarning,
        LastMinute61,
        LastMinute59,
        Alarm //(clock not synchronized)
    }

    public enum _Stratum
    {
        //Unspecified or unavailable
        Unspecified,
        PrimaryReference,
        SecondaryReference,
        Reserved
    }
}
