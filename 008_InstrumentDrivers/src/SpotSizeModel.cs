using InstrumentDrivers.Ci6x;

namespace InstrumentDrivers
{
    /// <summary>
    /// This class should be used when dealing with all aspects of getting and setting
    /// the instrument spot size.
    /// </summary>
    public class SpotSizeModel
    {
        /// <summary>
        /// Large is assumed both before any instrument query and by the default-size check.
        /// </summary>
        private const ESpotSize DefaultSpotSize = ESpotSize.Large;
        private readonly InstrumentDriverManager _instrumentDriverManager;
        private ESpotSize _lastKnownSpotSize;

        public SpotSizeModel(InstrumentDriverManager instrumentDriverManager)
        {
            _instrumentDriverManager = instrumentDriverManager;
            _lastKnownSpotSize = DefaultSpotSize;
        }

        /// <summary>
        /// Leaves the driver manager null, so only overrides of the virtual members may be called
        /// on such an instance.
        /// </summary>
        protected SpotSizeModel() 
        {
        }

        /// <summary>
        /// Returns whether or not the spot size can be changed.
        /// </summary>
        /// <returns>Whether or not the spot size can be changed.</returns>
        public virtual bool IsChangeSpotSizeSupported()
        {
            return _instrumentDriverManager.IsConnectionCreated() && _instrumentDriverManager.IsChangeSpotSizeSupported();
        }

        /// <summary>
        /// Returns the spot size that is currently set in the instrumentDriverManager.
        /// </summary>
        /// <returns>The spot size that is currently set in the instrumentDriverManager.</returns>
        public virtual ESpotSize GetCurrentSpotSize()
        {
            ESpotSize spotSize = _instrumentDriverManager.GetCurrentSpotSize();
            // Caches the queried size so IsSpotSizeStillDefaultSize reflects the instrument, not
            // only the last set call.
            _lastKnownSpotSize = spotSize;
            return spotSize;
        }

        /// <summary>
        /// Sets the instrument to the specified spot size.
        /// </summary>
        /// <param name="spotSize">The spot size the instrument should be.</param>
        public virtual void SetSpotSize(ESpotSize spotSize)
        {
            // Any value other than Small sets the large spot.
            if(spotSize == ESpotSize.Small)
            {
                _instrumentDriverManager.SetSmallSpotSize();
                _lastKnownSpotSize = ESpotSize.Small;
                return;
            }
            _instrumentDriverManager.SetLargeSpotSize();
            _lastKnownSpotSize = ESpotSize.Large;
        }

        /// <summary>
        /// Returns whether or not the spot size is default size (always large).
        /// </summary>
        /// <returns>Whether or not the spot size is default size (always large).</returns>
        public virtual bool IsSpotSizeStillDefaultSize()
        {
            return _lastKnownSpotSize == ESpotSize.Large;
        }

        public virtual void SetSpotSizeToDefaultLargeSize()
        {
            if(IsChangeSpotSizeSupported())
            {
                // The spot size is changed inside its own connect and disconnect, so callers need
                // not hold a measurement connection.
                _instrumentDriverManager.ConnectForSpotMeasurement();
                SetSpotSize(DefaultSpotSize);
                _instrumentDriverManager.DisconnectSpotMeasurement();
            }
        }

        /// <summary>
        /// This will perform all the operations to set the spot size to the default value for measuring
        /// that is determined by how the instrument is moved on the plaque.
        /// </summary>
        public virtual void SetDefaultSpotSize()
        {
            if (IsChangeSpotSizeSupported())
            {
                _instrumentDriverManager.ConnectForSpotMeasurement();
                // A normal position selects the small spot; any other position selects the large
                // one.
                SetSpotSize(_instrumentDriverManager.IsInstrumentPositionNormal() ? ESpotSize.Small : ESpotSize.Large);
                _instrumentDriverManager.DisconnectSpotMeasurement();
            }
        }
    }
}
