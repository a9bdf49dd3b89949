/*
 * Holds the ten harmony sequences produced by ColorHarmony.Harmonize and exposes each through a
 * getter. The constructor stores the references it receives without copying or null checks. Every
 * getter returns the same stored reference, so callers see whatever the supplied sequences
 * contain.
 */
using System.Collections.Generic;
using ColorLibWrapper.ColorSpace;

namespace ColorLibWrapper.ColorHarmonyMath
{
    public class HarmonyResultSet : IHarmonyResultSet
    {
        /// <summary>
        /// Readonly fixes which sequence each field points to, not its contents; ColorHarmony
        /// passes List&lt;LCh&gt; instances, which stay mutable for anyone holding them.
        /// </summary>
        private readonly IEnumerable<LCh> _complementary;
        private readonly IEnumerable<LCh> _achromatic;
        private readonly IEnumerable<LCh> _monochromatic;
        private readonly IEnumerable<LCh> _nearNeighborPlus30;
        private readonly IEnumerable<LCh> _nearNeighborMinus30;
        private readonly IEnumerable<LCh> _farNeighborPlus150;
        private readonly IEnumerable<LCh> _farNeighborMinus150;
        private readonly IEnumerable<LCh> _hueMonochromatic;
        private readonly IEnumerable<LCh> _triadicPlus;
        private readonly IEnumerable<LCh> _triadicMinus;

        /// <summary>
        /// Parameters are positional and share one type, so swapping two arguments still compiles;
        /// ColorHarmony.Harmonize must pass them in exactly this order.
        /// </summary>
        public HarmonyResultSet(IEnumerable<LCh> complementary, 
                                IEnumerable<LCh> achromatic,
                                IEnumerable<LCh> monochromatic,
                                IEnumerable<LCh> nearNeighborPlus30,
                                IEnumerable<LCh> nearNeighborMinus30,
                                IEnumerable<LCh> farNeighborPlus150,
                                IEnumerable<LCh> farNeighborMinus150,
                                IEnumerable<LCh> hueMonochromatic,
                                IEnumerable<LCh> triadicPlus,
                                IEnumerable<LCh> triadicMinus)
        {
            _complementary = complementary;
            _achromatic = achromatic;
            _monochromatic = monochromatic;
            _nearNeighborPlus30 = nearNeighborPlus30;
            _nearNeighborMinus30 = nearNeighborMinus30;
            _farNeighborPlus150 = farNeighborPlus150;
            _farNeighborMinus150 = farNeighborMinus150;
            _hueMonochromatic = hueMonochromatic;
            _triadicPlus = triadicPlus;
            _triadicMinus = triadicMinus;
        }

        /// <summary>
        /// From ColorHarmony, holds the shifted complement, possibly followed by its fixed-chroma
        /// copy.
        /// </summary>
        public IEnumerable<LCh> GetComplementary()
        {
            return _complementary;
        }

        public IEnumerable<LCh> GetAchromatic()
        {
            return _achromatic;
        }

        public IEnumerable<LCh> GetMonochromatic()
        {
            return _monochromatic;
        }

        /// <summary>
        /// The plus and minus sequences come from index 0 and index 1 of the same neighbour pair in
        /// Harmonize.
        /// </summary>
        public IEnumerable<LCh> GetNearNeighborPlus30()
        {
            return _nearNeighborPlus30;
        }

        public IEnumerable<LCh> GetNearNeighborMinus30()
        {
            return _nearNeighborMinus30;
        }

        public IEnumerable<LCh> GetFarNeighborPlus150()
        {
            return _farNeighborPlus150;
        }

        public IEnumerable<LCh> GetFarNeighborMinus150()
        {
            return _farNeighborMinus150;
        }

        /// <summary>
        /// From ColorHarmony, holds an optional chroma variant followed by a lower and an upper
        /// lightness step.
        /// </summary>
        public IEnumerable<LCh> GetHueMonochromatic()
        {
            return _hueMonochromatic;
        }

        public IEnumerable<LCh> GetTriadicPlus()
        {
            return _triadicPlus;
        }

        public IEnumerable<LCh> GetTriadicMinus()
        {
            return _triadicMinus;
        }
    }
}
