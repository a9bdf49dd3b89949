/*
 * Maps between this program's combined illuminant/observer enum (EIllumObs) and the separate
 * Illuminant and Observer enums of the CxF3 library, and checks the result codes and validity
 * flags that CxF3 calls return. GetCxfIlluminant and GetCxfObserver split one EIllumObs into its
 * two CxF3 parts, and GetIllumObs joins them back. For every EIllumObs value the two forward
 * switches list, passing their results to GetIllumObs gives back the same value. The two forward
 * switches return NONE for any value they do not list, while GetIllumObs throws
 * ApplicationException for any pair it cannot map.
 */
using System;
using ColorLibWrapper.ColorSpace;
using com.colorexchangeformat.v3;

namespace WombatLegacy.Cxf3
{
    internal static class Cxf3Utility
    {
        /// <summary>
        /// Returns true only when resultCode is elmx_error__None. On any other code it throws
        /// ApplicationException if throwException is set, and otherwise returns false so the caller
        /// can handle the failure itself.
        /// </summary>
        internal static bool AssertNoLmxError(elmx_error resultCode, bool throwException)
        {
            if (resultCode != elmx_error.elmx_error__None)
            {
                if (throwException)
                {
                    // The enum member's name goes into the message so the failing CxF3 code can be
                    // read in logs.
                    throw new ApplicationException("Bad result from CxF3 operation: " +
                                                   Enum.GetName(typeof(elmx_error), resultCode));
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Always throws on a non-None code, so callers that use it need no return value to check.
        /// </summary>
        internal static void AssertNoLmxError(elmx_error resultCode)
        {
            AssertNoLmxError(resultCode, true);
        }

        /// <summary>
        /// Turns a false validity result from a CxF object check into an ApplicationException, so a
        /// bad object halts processing instead of being used further.
        /// </summary>
        internal static void AssertObjectIsValid(bool validityResult)
        {
            if (!validityResult)
            {
                throw new ApplicationException("CxF object failed the validity check, please check the data.");
            }
        }

        /// <summary>
        /// Each illuminant has a 2-degree and a 10-degree EIllumObs value, and both map to the same
        /// CxF3 illuminant; GetCxfObserver supplies the observer part. Example: e_F710 and e_F7
        /// both give F7.
        /// </summary>
        internal static Illuminant.Eenum_Illuminant GetCxfIlluminant(EIllumObs illumObs)
        {
            switch (illumObs)
            {
                case EIllumObs.e_A10:
                case EIllumObs.e_A2:
                    return Illuminant.Eenum_Illuminant.eenum_Illuminant__A;
                case EIllumObs.e_F210:
                case EIllumObs.e_F2:
                    return Illuminant.Eenum_Illuminant.eenum_Illuminant__F2;
                case EIllumObs.e_F710:
                case EIllumObs.e_F7:
                    return Illuminant.Eenum_Illuminant.eenum_Illuminant__F7;
                case EIllumObs.e_F1110:
                case EIllumObs.e_F111:
                    return Illuminant.Eenum_Illuminant.eenum_Illuminant__F11;
                case EIllumObs.e_F1210:
                case EIllumObs.e_F121:
                    return Illuminant.Eenum_Illuminant.eenum_Illuminant__F12;
                case EIllumObs.e_D4710:
                case EIllumObs.e_D47:
                    // e_D4710 and e_D47 give the CxF3 D50 illuminant, and GetIllumObs maps D50
                    // back to e_D47 or e_D4710, so the round trip still holds.
                    return Illuminant.Eenum_Illuminant.eenum_Illuminant__D50;
                case EIllumObs.e_D6510:
                case EIllumObs.e_D65:
                    return Illuminant.Eenum_Illuminant.eenum_Illuminant__D65;
                case EIllumObs.e_C10:
                case EIllumObs.e_C2:
                    return Illuminant.Eenum_Illuminant.eenum_Illuminant__C;
                case EIllumObs.e_D5510:
                case EIllumObs.e_D55:
                    return Illuminant.Eenum_Illuminant.eenum_Illuminant__D55;
                // Unlisted values give NONE instead of throwing; passing that NONE on to
                // GetIllumObs throws.
                default:
                    return Illuminant.Eenum_Illuminant.eenum_Illuminant__NONE;
            }
        }

        /// <summary>
        /// Splits the same 18 values listed in GetCxfIlluminant into a 2-degree group and a
        /// 10-degree group. Example: e_F1110 gives observer 10, and GetCxfIlluminant gives F11 for
        /// it.
        /// </summary>
        internal static Observer.Eenum_Observer GetCxfObserver(EIllumObs illumObs)
        {
            switch (illumObs)
            {
                case EIllumObs.e_A2:
                case EIllumObs.e_F2:
                case EIllumObs.e_F7:
                case EIllumObs.e_F111:
                case EIllumObs.e_C2:
                case EIllumObs.e_D55:
                case EIllumObs.e_D47:
                case EIllumObs.e_D65:
                case EIllumObs.e_F121:
                    return Observer.Eenum_Observer.eenum_Observer__2;
                case EIllumObs.e_A10:
                case EIllumObs.e_F210:
                case EIllumObs.e_F710:
                case EIllumObs.e_F1110:
                case EIllumObs.e_C10:
                case EIllumObs.e_D5510:
                case EIllumObs.e_D4710:
                case EIllumObs.e_D6510:
                case EIllumObs.e_F1210:
                    return Observer.Eenum_Observer.eenum_Observer__10;
                default:
                    return Observer.Eenum_Observer.eenum_Observer__NONE;
            }
        }

        /// <summary>
        /// Picks the observer first and then the illuminant within that observer. Example: (F11,
        /// observer 2) gives e_F111, and (F11, observer 10) gives e_F1110.
        /// </summary>
        internal static EIllumObs GetIllumObs(Illuminant.Eenum_Illuminant cxfIlum, Observer.Eenum_Observer cxfObserver)
        {
            switch (cxfObserver)
            {
                case Observer.Eenum_Observer.eenum_Observer__2:
                    switch (cxfIlum)
                    {
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__A:
                            return EIllumObs.e_A2;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__F2:
                            return EIllumObs.e_F2;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__F7:
                            return EIllumObs.e_F7;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__F11:
                            return EIllumObs.e_F111;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__F12:
                            return EIllumObs.e_F121;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__D50:
                            return EIllumObs.e_D47;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__D65:
                            return EIllumObs.e_D65;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__C:
                            return EIllumObs.e_C2;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__D55:
                            return EIllumObs.e_D55;
                        default:
                            throw new ApplicationException(string.Format("The Cxf3 Illuminant/Observer of {0}/{1} is not supported", cxfIlum, cxfObserver));
                    }
                case Observer.Eenum_Observer.eenum_Observer__10:
                    switch (cxfIlum)
                    {
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__A:
                            return EIllumObs.e_A10;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__F2:
                            return EIllumObs.e_F210;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__F7:
                            return EIllumObs.e_F710;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__F11:
                            return EIllumObs.e_F1110;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__F12:
                            return EIllumObs.e_F1210;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__D50:
                            return EIllumObs.e_D4710;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__D65:
                            return EIllumObs.e_D6510;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__C:
                            return EIllumObs.e_C10;
                        case Illuminant.Eenum_Illuminant.eenum_Illuminant__D55:
                            return EIllumObs.e_D5510;
                        default:
                            throw new ApplicationException(string.Format("The Cxf3 Illuminant/Observer of {0}/{1} is not supported", cxfIlum, cxfObserver));
                    }
                // Any observer other than 2 or 10, NONE included, throws with both input values in
                // the message.
                default:
                    throw new ApplicationException(string.Format("The Cxf3 Illuminant/Observer of {0}/{1} is not supported", cxfIlum, cxfObserver));
            }
        }
    }
}
