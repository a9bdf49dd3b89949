/*
 * Keeps the formula-book schema and application type given at construction and, for a path,
 * returns the product-names object for that schema through either of two methods that make the
 * same choice. Any schema other than Garrovia, Version1 or Version2 throws ApplicationException.
 */
using System;
using SoldaTix;
using SoldaTix.ProductNames;
using WombatDao.MatchRite;

namespace WombatDao.ProductNames
{
    /// <summary>
    /// Chooses the product-names class based on the formula book schema. Garrovia and Version1 share
    /// one class, and Version2 uses the schema 2 class.
    /// </summary>
    public class FormulaBookProductNamesIOFactory : IProductNamesIOFactory, IProductNamesSQLFactory
    {
        private readonly EFormulaBookSchema _formulaBookSchema;
        private readonly EApplicationType _applicationType;

        public FormulaBookProductNamesIOFactory(EFormulaBookSchema formulaBookSchema, EApplicationType applicationType)
        {
            _formulaBookSchema = formulaBookSchema;
            _applicationType = applicationType;
        }

        /// <summary>
        /// This is the application type passed to every object the factory creates.
        /// </summary>
        public EApplicationType ApplicationType { get { return _applicationType; } }

        public IProductNamesSQL CreateSQLProductNames(string path)
        {
            switch (_formulaBookSchema)
            {
                case EFormulaBookSchema.Garrovia:
                case EFormulaBookSchema.Version1:
				    // The constructor of FormulaBookProductNamesIO throws ArgumentException for an
				    // empty path or a folder that does not exist, so creating the object can fail
				    // here.
				    return new FormulaBookProductNamesIO(path, _applicationType);

                case EFormulaBookSchema.Version2:
                    return new FormulaBookProductNamesIOSchema2(path, _applicationType);

                default:
                    throw new ApplicationException(String.Format("The Formula Book Schema [{0}] is not supported by this version of software", _formulaBookSchema));
            }
        }

        /// <summary>
        /// This method is virtual, so a subclass can change which object it returns;
        /// CreateSQLProductNames is not virtual and is unaffected.
        /// </summary>
        public virtual IProductNamesIO Create(string path)
        {
            switch (_formulaBookSchema)
            {
                case EFormulaBookSchema.Garrovia:
                case EFormulaBookSchema.Version1:
                    return new FormulaBookProductNamesIO(path, _applicationType);

                case EFormulaBookSchema.Version2:
                    return new FormulaBookProductNamesIOSchema2(path, _applicationType);

                default:
                    throw new ApplicationException(String.Format("The Formula Book Schema [{0}] is not supported by this version of software", _formulaBookSchema));
            }
        }
    }
}
