/*
 * Adapts a COM tinter wrapper to the ITinter contract. Query members fetch an XML string from the
 * wrapper, parse it with LINQ to XML and project brands, protocols or tinter names from it. They
 * repeat that fetch on every access instead of caching. The write-only properties and setter
 * methods pass each value unchanged to the matching wrapper call. Tint checks the requested
 * protocol against the wrapper's tinter list, sets it, then starts dispensing. An instance built
 * with the parameterless constructor has no wrapper, so any member that reaches it throws
 * NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SoldaTix;
using SoldaTix.Utility;

namespace WombatLegacy.Tinters
{
    public class Tinter : ITinter
    {
        /// <summary>
        /// A fixed constant, separate from MaxNumberPigments, which asks the wrapper on each read.
        /// </summary>
        public const int MaxPigments = 10;
        private readonly ITinterComWrapper _tinterWrapper;

        public Tinter() { }

        public Tinter(ITinterComWrapper tinterWrapper)
        {
            // Rejecting null here means a wrapper-less instance can only come from the
            // parameterless constructor.
            if (tinterWrapper == null) { throw new ArgumentNullException("tinterWrapper"); }
            _tinterWrapper = tinterWrapper;
        }

        public bool DoesProtocallExist(string protocall)
        {
            // Fetches and parses the tinter list again on every call; the match is exact and
            // case-sensitive.
            return TinterNames.Contains(protocall);
        }

        public bool HasFileInformation(string brand, string dispenserProtocol)
        {
            // True only when the protocol contains one of the three substrings, case-sensitively,
            // and the brand is non-null and not the one excluded literal. For example, protocol
            // "FM - XML 2" with brand "B" gives true, while a null protocol gives false without
            // the brand being read.
            return dispenserProtocol != null &&
                  (dispenserProtocol.Contains("Integrated") || dispenserProtocol.Contains("FM - XML") || dispenserProtocol.Contains("CPS Driver")) &&
                  brand != null && !brand.Equals("Chameleon");
        }

        public IList<SupportedTinter> SupportedTinters
        {
            get
            {
                // Expects a root whose Tinter children each hold a Name element and Protocol
                // elements, each with a TinterID attribute and the protocol name as text. A
                // missing Name element or TinterID attribute throws NullReferenceException.
                var supportedTinterList = new List<SupportedTinter>();
                var result = _tinterWrapper.GetSupportedTinterBrandsAsString();
                var tintersElement = XDocument.Parse(result);
                var protocols = new List<IProtocol>();

                foreach (var tinterElement in SoldaTix.Utility.Extensions.Root(tintersElement).Elements("Tinter"))
                {
                    protocols.Clear();
                    // Get Brand name of dispenser
                    var name = tinterElement.Element("Name").Value;

                    // Get protocols for brand and add to list
                    protocols.AddRange(tinterElement
                                      .Elements("Protocol")
                                      .Select(protocolElement => new { protocolElement, tinterID = protocolElement.Attribute("TinterID").Value })
                                      .Select(a => new { a, protocolName = a.protocolElement.Value })
                                      .Select(a => new Protocol(a.a.tinterID, a.protocolName))
                                      );

                    // Add Supported Tinter
                    supportedTinterList.Add(new SupportedTinter(name, protocols));
                }
                return supportedTinterList;
            }
        }

        public void MixItaltinto()
        {
            _tinterWrapper.Mix_Italtinto();
        }

        public bool PurgeItaltinto()
        {
            // Any nonzero return from the wrapper is reported as true.
            return _tinterWrapper.Purge_Italtinto() != 0;
        }

        public int MaxNumberPigments
        {
            get
            {
                // Read from the wrapper each time, not cached.
                return _tinterWrapper.MaxNumberOfPigments;
            }
        }

        public string GetProtocolNameFor(string brand, string protocolName)
        {
            // Brand and protocol names are compared exactly, and with duplicates the first match
            // wins. If no tinter has the brand, or that brand lacks the protocol, ElementAt(0)
            // throws ArgumentOutOfRangeException.
            var tinters = SupportedTinters;
            var brandTinter = tinters.Where(t => t.Name.Equals(brand));
            var protocols = brandTinter.ElementAt(0).Protocols.Where(p => p.Name.Equals(protocolName));
            return protocols.ElementAt(0).ID;
        }

        private List<string> GetTinterNames()
        {
            // Uses a different wrapper call from the brand queries, and takes each Tinter
            // element's whole text value as a name.
            var supportedTinters = _tinterWrapper.GetSupportedTinters();
            var tintersElement = XDocument.Parse(supportedTinters);
            var names =
                (from tinerElement in tintersElement.Root.Elements("Tinter") select tinerElement.Value)
                    .ToList();
            return names;
        }

        public void Tint(string protocall)
        {
            // An empty value is also reported as ArgumentNullException. Both checks run before the
            // wrapper is touched, and the supported list is fetched and parsed again for this
            // call.
            if (StringUtils.IsEmpty(protocall)) { throw new ArgumentNullException("protocall"); }
            if (!TinterNames.Contains(protocall)) { throw new ArgumentException(string.Format("{0} is not a supported protocall", protocall), "protocall"); }

            // The wrapper's Tint takes no arguments, so the protocol reaches it only through this
            // preceding SetTinterName call.
            _tinterWrapper.SetTinterName(protocall);
            _tinterWrapper.Tint();
        }

        public void BringDispenserSoftwareToTop(string brand, string protocol)
        {
            // Only the exact brand and protocol pair, compared case-sensitively, passes the
            // "Dispenser Maintenance" argument; every other pair uses the overload without one. A
            // null brand throws NullReferenceException, as does a null protocol when the brand
            // matches.
            if (brand.Equals("Lenteq") && protocol.Equals("Integrated"))
                _tinterWrapper.BringDispenserSoftwareToTop("Dispenser Maintenance");
            else
                _tinterWrapper.BringDispenserSoftwareToTop();
        }

        public string FileName
        {
            // Write-only like the properties below: each setter forwards its value to the wrapper
            // at once and stores nothing here, so values cannot be read back.
            set
            {
                _tinterWrapper.SetFileName(value);
            }
        }

        public List<string> TinterNames
        {
            get
            {
                // Builds a new list on every read, so each access costs a wrapper call and an XML
                // parse, and a held list does not see later changes.
                return GetTinterNames();
            }
        }

        public string FilePath
        {
            set
            {
                _tinterWrapper.SetFilePath(value);
            }
        }
        public string DatabasePath
        {
            set
            {
                _tinterWrapper.SetDatabasePath(value);
            }
        }
        public string Path
        {
            set
            {
                _tinterWrapper.SetPath(value);
            }
        }
        public string TransactionId
        {
            set
            {
                _tinterWrapper.SetTransactionId(value);
            }
        }
        public void SetMajorUnit(string majorAmount, int i)
        {
            // The index is forwarded unchanged here and in the other unit setters; no range check
            // happens in this class.
            _tinterWrapper.SetMajorUnit(majorAmount, i);
        }
        public void SetMinorUnit(string minorAmount, int i)
        {
            _tinterWrapper.SetMinorUnit(minorAmount, i);
        }
        public void SetSubMinorUnit(string subMinorAmount, int i)
        {
            _tinterWrapper.SetSubMinorUnit(subMinorAmount, i);
        }
        public void SetSubSubMinorUnit(string subSubMinorAmount, int i)
        {
            _tinterWrapper.SetSubSubMinorUnit(subSubMinorAmount, i);
        }
        public string CustomerFirstName
        {
            set
            {
                _tinterWrapper.SetCustomerFirstSetFirstName(value);
            }
        }
        public string CustomerLastName
        {
            set
            {
                _tinterWrapper.SetCustomerLastSetLastName(value);
            }
        }
        public string ColorTrackerMode
        {
            set
            {
                _tinterWrapper.SetColorTrackerMode(value);
            }
        }
        public string FormulaName
        {
            set
            {
                _tinterWrapper.SetFormulaName(value);
            }
        }
        public string FormulaNumber
        {
            set
            {
                _tinterWrapper.SetFormulaNumber(value);
            }
        }
        public string RGB
        {
            set
            {
                _tinterWrapper.SetRgb(value);
            }
        }
        public string BaseName
        {
            set
            {
                _tinterWrapper.SetBaseName(value);
            }
        }
        public string PaintSource
        {
            set
            {
                _tinterWrapper.SetPaintSource(value);
            }
        }
        public string BarCode
        {
            set
            {
                _tinterWrapper.SetBarcode(value);
            }
        }
        public string Product0
        {
            set
            {
                _tinterWrapper.SetProduct0(value);
            }
        }
        public string Product1
        {
            set
            {
                _tinterWrapper.SetProduct1(value);
            }
        }
        public string Product2
        {
            set
            {
                _tinterWrapper.SetProduct2(value);
            }
        }
        public string CanSize
        {
            set
            {
                _tinterWrapper.SetCanSize(value);
            }
        }
        public string CanVolume
        {
            set
            {
                _tinterWrapper.SetCanVolume(value);
            }
        }
        public string DE
        {
            set
            {
                _tinterWrapper.SetDE(value);
            }
        }
        public string Port
        {
            set
            {
                _tinterWrapper.SetPort(value);
            }
        }
        public string TinterNumber
        {
            set
            {
                _tinterWrapper.SetTinterNumber(value);
            }
        }
        public string BaseID
        {
            set
            {
                _tinterWrapper.SetBaseID(value);
            }
        }
        public string ProductLine
        {
            set
            {
                _tinterWrapper.SetProductLine(value);
            }
        }
        public string FormulaCode
        {
            set
            {
                _tinterWrapper.SetFormulaCode(value);
            }
        }
        public string ConfigMajor
        {
            set
            {
                _tinterWrapper.SetConfigMajor(value);
            }
        }
        public string ConfigMinor
        {
            set
            {
                _tinterWrapper.SetConfigMinor(value);
            }
        }
        public string ConfigSubMinor
        {
            set
            {
                _tinterWrapper.SetConfigSubMinor(value);
            }
        }
        public string ConfigSubSubMinor
        {
            set
            {
                _tinterWrapper.SetConfigSubSubMinor(value);
            }
        }
        public string MajorTitle
        {
            set
            {
                _tinterWrapper.SetMajorTitle(value);
            }
        }
        public string ColorSource
        {
            set
            {
                _tinterWrapper.SetColorSource(value);
            }
        }
        public string DisplayDataMode
        {
            set
            {
                _tinterWrapper.SetDisplayDataMode(value);
            }
        }

        public List<String> Brands
        {
            get
            {
                // Returns each Tinter element's Name text in document order, duplicates included;
                // a Tinter without a Name element throws NullReferenceException.
                var result = _tinterWrapper.GetSupportedTinterBrandsAsString();
                var tintersElement = XDocument.Parse(result);
                IEnumerable<XElement> tinters = tintersElement.Root.Elements("Tinter");
                return tinters.Select(xElement => xElement.Element("Name").Value).ToList();
            }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<string> Protocols
        {
            get
            {
                var result = _tinterWrapper.GetSupportedTinterBrandsAsString();
                var tintersElement = XDocument.Parse(result);

                // Gathers the Protocol texts of every brand and removes duplicates, so a protocol
                // offered by several brands appears once; the result is wrapped read-only.
                var protocols = new List<string>((tintersElement
                                                      .Root
                                                      .Elements("Tinter")
                                                      .Elements("Protocol")
                                                      .Select(xElement => xElement.Value)
                                                      .ToList())
                                                      .Distinct());
                return protocols.AsReadOnly();
            }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<string> GetProtocolsForBrand(string brandName)
        {
            // A null or empty brand returns an empty collection without calling the wrapper.
            if (string.IsNullOrEmpty(brandName))
                return new List<string>().AsReadOnly();
            var result = _tinterWrapper.GetSupportedTinterBrandsAsString();
            var tintersElement = XDocument.Parse(result);
            IEnumerable<XElement> tinters = tintersElement.Root.Elements("Tinter");
            // The string cast yields null for a Tinter without a Name element, so such entries are
            // skipped instead of throwing. If no brand matches, First throws
            // InvalidOperationException.
            var tinter = tinters.Where(t => (string)t.Element("Name") == brandName);
            var protocolNames = tinter.First().Elements("Protocol");
            return (new List<string>(protocolNames.Select(pn => pn.Value))).AsReadOnly();
        }

        public void SetColorantName(string colorantName, int atIndex)
        {
            _tinterWrapper.SetColorantName(colorantName,atIndex);
        }

        public void SetColorantAmount(string amount, int atIndex)
        {
            // The amount goes to SetColorantOzAmount as text, with no conversion here.
            _tinterWrapper.SetColorantOzAmount(amount, atIndex);
        }
    }
}
