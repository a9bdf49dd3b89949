namespace InstrumentDrivers.WebServiceDrivers {
    using InstrumentDrivers.InstrumentDriverService;

    /// <summary>
    /// Creates instrument driver web service
    /// </summary>
    public delegate IInstrumentDriverManagerWebService CreateWebServiceDelegate();
}
