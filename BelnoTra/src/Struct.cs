/*
 * Plain records grouping license data: serial strings, boolean switches, a count and end dates,
 * with no methods of their own.
 */
using System;

namespace BelnoTra
{
    /// <summary>
    /// As a struct it is copied on assignment or when passed by value, so changing a copy leaves
    /// the original untouched. A default instance has every Boolean false, every String null and
    /// endDate equal to DateTime.MinValue.
    /// </summary>
    public struct ElvatroInfo
    {
        public DateTime endDate;
        public Boolean AbilitaXMLFatturaPA;
        public Boolean AbilitazioneElvatroBilancia;
        public Boolean AbilitazioneBarCode;
        public Boolean AbilitazioneQuadro;
        public Boolean AbilitazioneScontrini;
        public Boolean AbilitazioneTerminalini;
        public Boolean AbilitazioneTessereConto;
        public Boolean CommentiASeguireEstesi;
        public Boolean DivietoStampaComande;
        public Boolean FattureConElvatroECR;
        public Boolean IntestazioneEC;
        public Boolean PasswordUtente;
        public Boolean TipologiaSalaGrafica;
        public Boolean UsaElvatroHotelCustomerPlugin;
        public Boolean UsaElvatroHotelServer;
        public Boolean UsaElvatroHotelServerConAnteprima;
        public Boolean useLegacyAlgorythm;
        /// <summary>
        /// Defaults to 0 when the struct is created without setting it.
        /// </summary>
        public Int32 NumeroMassimoTerminaliniAbilitati;
        public String AuthCPUSerial;
        public String AuthHDSerial;
        public String AuthVolumeSerial;
        public String Intestazione;
        public String IntestazioneBreve;
        public String PasswordBlack;
        public String PasswordDoc;
        public String PasswordWhite;
        public String PowerUser;
    }
    /// <summary>
    /// Holds the same three Auth serial strings as the other records, plus its own switches and an
    /// endDate.
    /// </summary>
    public struct ElvatroFidelityInfo
    {
        public String AuthVolumeSerial;
        public String AuthHDSerial;
        public String AuthCPUSerial;
        public String Intestazione;
        public String IntestazioneBreve;
        public String PowerUser;
        public Boolean InterfacciamentoElvatro;
        public Boolean LettoreSeriale;
        public Boolean GestioneCodiciSerialiPerAssociazione;
        public Boolean GestioneCISACard;
        public Boolean RicicloCard;
        public Boolean EmailManager;
        public Boolean StampeConElvatroECR;
        public Boolean AbilitaHotel;
        public DateTime endDate;
    }

    /// <summary>
    /// This record and the next two declare the same three serial fields and nothing else, yet they
    /// are separate types, so one cannot be assigned to another.
    /// </summary>
    public struct ElvatroVideoPrinterInfo
    {
        public String AuthCPUSerial;
        public String AuthHDSerial;
        public String AuthVolumeSerial;
    }


    public struct ElvatroDisplayInfo
    {
        public String AuthCPUSerial;
        public String AuthHDSerial;
        public String AuthVolumeSerial;
    }


    public struct ElvatroMoneyInfo
    {
        public String AuthCPUSerial;
        public String AuthHDSerial;
        public String AuthVolumeSerial;
    }

    public struct ElvatroMagaInfo
    {
        public String AuthVolumeSerial;
        public String AuthHDSerial;
        public String AuthCPUSerial;
        public String Intestazione;
        public String IntestazioneBreve;
        public String PowerUser;
        public Boolean Importazione;
        public Boolean BarCodeAbilitato;
        public Boolean OrdiniFornitori;
        public Boolean EsportazionePDF;
        public Boolean Semilavorati;
        public DateTime endDate;
    }

    /// <summary>
    /// The only record here with an Enable switch beside the three serials.
    /// </summary>
    public struct ElvatroMobileServerInfo
    {
        public Boolean EnableDeviceAndroid;
        public String AuthCPUSerial;
        public String AuthHDSerial;
        public String AuthVolumeSerial;
    }

    

    /// <summary>
    /// Its Boolean fields use a b prefix, unlike the other records.
    /// </summary>
    public struct ElvatroBookingsInfo
    {
        public DateTime endDate;
        public Boolean bElvatro;
        public Boolean bContratti;
        public Boolean bContrattiAccordi;
        public Boolean bStampeA4;
        public Boolean bStampeCompatte;
        public String AuthCPUSerial;
        public String AuthHDSerial;
        public String AuthVolumeSerial;
    }
}
