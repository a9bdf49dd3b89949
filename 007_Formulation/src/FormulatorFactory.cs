using System;
using Formulation.Formulation703;
using Formulation.FensaRel;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Formulation;
using WombatDao;
using WombatLegacy.Formulation;

namespace Formulation
{
    /// <summary>
    /// Creates and caches the formulator that fits the type of a paint database:
    /// the 903 engine, the 703 engine or the traditional formulator.
    /// </summary>
    public class FormulatorFactory
    {
        private readonly DaoFactory _daoFactory;
        private IGMFormulationSettings _formulationSettings903;
        private readonly IFormulationSettings _formulationSettings703;
        private readonly IForm32Engine _form32Engine;
        private IFormulator _oldFormulator;
        private Formulator903 _formulator903;
        private Formulator703 _formulator703;

        protected FormulatorFactory() { }

        public FormulatorFactory(DaoFactory daoFactory, IGMFormulationSettings formulationSettings903, IFormulationSettings formulationSettings703, IForm32Engine form32Engine)
        {
            _daoFactory = daoFactory;
            _formulationSettings903 = formulationSettings903;
            _formulationSettings703 = formulationSettings703;
            _form32Engine = form32Engine;
        }

        //Get the formulator for the type of the database
        public virtual IFormulator GetFormulatorForDatabase(IDatabase database)
        {
            // The database type check runs first, so a Paint903 database never reaches the 703
            // name check.
            if (database.Type == EDatabaseType.Paint903)
            {
                return GetFormulator903();
            }

            if (database.IsDatabaseTypeOfPart("703"))
            {
                return GetFormulator703();
            }

            return GetOldFormulator();
        }

        /// <summary>
        /// This method is called when new Formulation Settings are to be applied to the already existing Formulator instance
        /// </summary>
        /// <param name="newSettings"></param>
        public virtual void UpdateFormulationSettings(IGMFormulationSettings newSettings)
        {
            _formulationSettings903 = newSettings;

            //if its already initialized its good enough to set it in the formulator class
            if (_formulator903 != null)
            {
                // The swap only reaches the 903 formulator once it exists. A formulator created
                // later picks up the new settings anyway.
                _formulator903.UpdateFormulationSettings(_formulationSettings903);
            }
        }

        private IFormulator GetFormulator903()
        {
            // Each formulator is created on first use and cached, so all 903 databases share one
            // instance and its settings.
            return _formulator903 ?? (_formulator903 = new Formulator903(_daoFactory.CreatePaintDatabaseDao903(), _formulationSettings903, new ColorLibWrapper.ColorLib()));
        }

        private IFormulator GetFormulator703()
        {
            return _formulator703 ?? (_formulator703 = new Formulator703(_form32Engine, _formulationSettings703, _daoFactory.CreatePaintDatabaseDao(), new ColorCombinationsSorter(), new CanSizeIniFactory()));
        }

        public IFormulator GetOldFormulator()
        {
            //Load the Traditional Formulator for all other database types
            return _oldFormulator ?? (_oldFormulator = new Formulator(_daoFactory.CreatePaintDatabaseDao(), _daoFactory.CreatePaintDatabaseDao803(), new CurrentBaseSelectionMethod(this)));
        }

        /// <summary>
        /// Reads the factory's current settings, so the cached traditional formulator follows
        /// UpdateFormulationSettings.
        /// </summary>
        private sealed class CurrentBaseSelectionMethod : IBaseSelectionMethod
        {
            private readonly FormulatorFactory _factory;

            public CurrentBaseSelectionMethod(FormulatorFactory factory)
            {
                _factory = factory;
            }

            public EBaseSelectionMethod BaseSelectionMethod
            {
                get { return _factory._formulationSettings903.BaseSelectionMethod; }
                set { _factory._formulationSettings903.BaseSelectionMethod = value; }
            }
        }
    }
}
