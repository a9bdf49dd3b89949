namespace WombatLegacy.Tinters
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;


    /// <summary>
    /// Tinter Interface
    /// </summary>
    public interface ITinter
    {
        /// <summary>
        /// Lists the set up tinter names.
        /// </summary>
        System.Collections.Generic.List<string> TinterNames { get; }

        /// <summary>
        /// Gets a read only collection of the supported protocols.
        /// </summary>
        ReadOnlyCollection<string> Protocols { get;  }

        /// <summary>
        /// Gets the protocols for brand.
        /// </summary>
        /// <param name="brandName">Name of the brand.</param>
        /// <returns>A read only List of protocols for the brand</returns>
        ReadOnlyCollection<string> GetProtocolsForBrand(string brandName);

        /// <summary>
        /// Determines whether the <paramref name="protocall"/> exists.
        /// </summary>
        /// <param name="protocall">The protocall.</param>
        /// <returns>A boolean determining whether the protocol exists.</returns>
        bool DoesProtocallExist(string protocall);

        /// <summary>
        /// Determines whether [has file information] [the specified brand].
        /// </summary>
        /// <param name="brand">The brand.</param>
        /// <param name="dispenserProtocol">The dispenser protocol.</param>
        /// <returns>
        /// <c>true</c> if [has file information] [the specified brand]; otherwise, <c>false</c>.
        /// </returns>
        bool HasFileInformation(string brand, string dispenserProtocol);

        /// <summary>
        /// Tints the way the specified protocall.
        /// </summary>
        /// <param name="protocall">The protocall.</param>
        void Tint(string protocall);

        /// <summary>
        /// Sets the name of the file to be tinted.
        /// </summary>
        /// <value>The name of the file.</value>
        string FileName { set; }

        /// <summary>
        /// Sets the file path.
        /// This is the path to where the formulation is saved.
        /// </summary>
        /// <value>The file path.</value>
        string FilePath { set; }

        /// <summary>
        /// Sets the DatabasePath.
        /// This is the path of the database.
        /// </summary>
        /// <value>The database path.</value>
        string DatabasePath { set; }

        /// <summary>
        /// Sets the path.
        /// This is the path where the the local files are stored.
        /// </summary>
        /// <value>The path.</value>
        string Path { set; }

        /// <summary>
        /// Sets the transaction id.
        /// The older versions use to be of type int
        /// </summary>
        /// <value>The transaction id.</value>
        string TransactionId { set; }

        /// <summary>
        /// The brand and protocol pair picks which dispenser application is brought forward. It is
        /// the same pair GetProtocolNameFor and HasFileInformation take.
        /// </summary>
        void BringDispenserSoftwareToTop( string brand, string protocol );

        /// <summary>
        /// Sets the customer first name.
        /// </summary>
        /// <value>The customer first name.</value>
        string CustomerFirstName { set; }

        /// <summary>
        /// Sets the customer last name.
        /// </summary>
        /// <value>The customer last name.</value>
        string CustomerLastName { set; }

        /// <summary>
        /// Sets the color tracker mode.
        /// </summary>
        /// <value>The color tracker mode.</value>
        string ColorTrackerMode { set; }

        /// <summary>
        /// Sets the name of the formula.
        /// </summary>
        /// <value>The name of the formula.</value>
        string FormulaName { set; }

        /// <summary>
        /// Sets the formula number.
        /// </summary>
        /// <value>The formula number.</value>
        string FormulaNumber { set; }

        /// <summary>
        /// Sets the RGB.
        /// </summary>
        /// <value>The RGB.</value>
        string RGB { set; }

        /// <summary>
        /// Sets the name of the base.
        /// </summary>
        /// <value>The name of the base.</value>
        string BaseName { set; }

        /// <summary>
        /// Sets the paint source.
        /// </summary>
        /// <value>The paint source.</value>
        string PaintSource { set; }

        /// <summary>
        /// Sets the bar code.
        /// </summary>
        /// <value>The bar code.</value>
        string BarCode { set; }

        /// <summary>
        /// Product0 is used for the main product code.
        /// </summary>
        /// <value>The product0.</value>
        string Product0 { set; }

        /// <summary>
        /// Product1 is used for the secondary product code.
        /// </summary>
        /// <value>The product1.</value>
        string Product1 { set; }

        /// <summary>
        /// Product2 is used for the thirdary product code.
        /// </summary>
        /// <value>The product2.</value>
        string Product2 { set; }

        /// <summary>
        /// Sets the size of the can.
        /// </summary>
        /// <value>The size of the can.</value>
        string CanSize { set; }

        /// <summary>
        /// Sets the can volume.
        /// </summary>
        /// <value>The can volume.</value>
        string CanVolume { set; }

        /// <summary>
        /// Sets the DE.
        /// </summary>
        /// <value>The DE.</value>
        string DE { set; }

        /// <summary>
        /// Sets the port.
        /// </summary>
        /// <value>The port.</value>
        string Port { set; }

        /// <summary>
        /// Used as bar code but can be configurable if needed.
        /// </summary>
        /// <value>The base ID.</value>
        string BaseID { set; }

        /// <summary>
        /// Sets the product line.
        /// </summary>
        /// <value>The product line.</value>
        string ProductLine { set; }

        /// <summary>
        /// Sets the form code.
        /// </summary>
        /// <value>The form code.</value>
        string FormulaCode { set; }

        /// <summary>
        /// Sets the config major.
        /// </summary>
        /// <value>The config major.</value>
        string ConfigMajor { set; }

        /// <summary>
        /// Sets the config minor.
        /// </summary>
        /// <value>The config minor.</value>
        string ConfigMinor { set; }

        /// <summary>
        /// Sets the config sub minor.
        /// </summary>
        /// <value>The config sub minor.</value>
        string ConfigSubMinor { set; }

        /// <summary>
        /// Sets the config sub sub minor.
        /// </summary>
        /// <value>The config sub sub minor.</value>
        string ConfigSubSubMinor { set; }

        /// <summary>
        /// Sets the major title.
        /// </summary>
        /// <value>The major title.</value>
        string MajorTitle { set; }

        /// <summary>
        /// Sets the color source.
        /// </summary>
        /// <value>The color source.</value>
        string ColorSource { set; }

        /// <summary>
        /// Sets the display data mode.
        /// </summary>
        /// <value>The display data mode.</value>
        string DisplayDataMode { set; }

        /// <summary>
        /// Returns a list of tinter brands supported
        /// </summary>
        List<string> Brands { get; }

        /// <summary>
        /// Sets the name of the colorant.
        /// </summary>
        /// <param name="colorantName">Name of the colorant.</param>
        /// <param name="atIndex">The at index.</param>
        void SetColorantName(string colorantName, int atIndex);

        /// <summary>
        /// Sets the colorant amount.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <param name="atIndex">The at index.</param>
        void SetColorantAmount(string amount, int atIndex);

        /// <summary>
        /// Gets the name of the protocol for.
        /// </summary>
        /// <param name="brand">The brand.</param>
        /// <param name="protocolName">Name of the protocol.</param>
        /// <returns>the name of the protocal for the given parameters</returns>
        string GetProtocolNameFor(string brand, string protocolName);

        /// <summary>
        /// Sets the major unit.
        /// </summary>
        /// <param name="majorAmount">The major amount.</param>
        /// <param name="i">The i.</param>
        void SetMajorUnit(string majorAmount, int i);

        /// <summary>
        /// Sets the minor unit.
        /// </summary>
        /// <param name="minorAmount">The minor amount.</param>
        /// <param name="i">The i.</param>
        void SetMinorUnit(string minorAmount, int i);

        /// <summary>
        /// Sets the sub minor unit.
        /// </summary>
        /// <param name="subMinorAmount">The sub minor amount.</param>
        /// <param name="i">The i.</param>
        void SetSubMinorUnit(string subMinorAmount, int i);

        /// <summary>
        /// Sets the sub sub minor unit.
        /// </summary>
        /// <param name="subSubMinorAmount">The sub sub minor amount.</param>
        /// <param name="i">The i.</param>
        void SetSubSubMinorUnit(string subSubMinorAmount, int i);

        /// <summary>
        /// Sets the tinter number.
        /// </summary>
        /// <value>The tinter number.</value>
        string TinterNumber { set; }

        /// <summary>
        /// Mixes the italtinto.
        /// </summary>
        void MixItaltinto();
        
        /// <summary>
        /// Purges the italtinto.
        /// </summary>
        /// <returns>true if successful; otherwise false</returns>
        bool PurgeItaltinto();

        /// <summary>
        /// Gets the max number pigments.
        /// </summary>
        /// <value>The max number pigments.</value>
        int MaxNumberPigments { get; }
    }
}
