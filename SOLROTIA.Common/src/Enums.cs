namespace SOLROTIA.Common
{
    // The parts name some values in different words (Italian, English, one letter); those names
    // are aliases of one value, so that every part reads and writes the same number.

    /// <summary>
    /// Kind of a licence: the primary licence (P, shown as NC in the console tree), the standard and
    /// trial licences the web service returns, a sub-licence (SL: S in the console model, C in the
    /// tree), the base licence of sub-licences (SLB, B in the console model) and a group licence (G).
    /// default(LicenseType) is Primary.
    /// </summary>
    public enum LicenseType
    {
        Primary = 0,
        NC = Primary,
        Standard = 1,
        Trial = 2,
        SubLicense = 3,
        S = SubLicense,
        C = SubLicense,
        SLB = 4,
        B = SLB,
        G = 5
    }

    /// <summary>
    /// Level of the node selected in the console's domain tree: domain (G in the model's searches,
    /// filtered by domain), group (C, by domain and group), customer (P, also by customer), package
    /// or licence (E, also by package), and the base-licence node (SLB).
    /// </summary>
    public enum LevelType
    {
        Dominio = 0,
        Domain = Dominio,
        G = Dominio,
        Gruppo = 1,
        Group = Gruppo,
        C = Gruppo,
        Customer = 2,
        P = Customer,
        Pacchetto = 3,
        License = Pacchetto,
        E = Pacchetto,
        SLB = 4
    }

    /// <summary>
    /// How the web service is reached: no proxy, the system proxy (SISTEMA), the defaultProxy of the
    /// program's config (DEFAULT), or an address given by hand.
    /// </summary>
    public enum ProxySetType
    {
        None = 0,
        NoProxy = None,
        noProxy = None,
        NOPROXY = None,
        Default = 1,
        SISTEMA = Default,
        Configurator = 2,
        DEFAULT = Configurator,
        Manual = 3,
        MANUALE = Manual
    }

    public enum CustomerRequestType
    {
        Domain = 0,
        Group = 1
    }

    /// <summary>What a sub-licence request does with the sub-licence.</summary>
    public enum RequestTypeSL
    {
        New = 0,
        NewUpdate = 1,
        NewDelete = 2,
        OriginalUpdate = 3,
        OriginalDelete = 4
    }

    /// <summary>What a flag of the web service's answer applies to.</summary>
    public enum FlagType
    {
        Counter = 0,
        Service = 1,
        Module = 2
    }
}
