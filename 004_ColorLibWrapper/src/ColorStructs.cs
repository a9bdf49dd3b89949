/*
 * Declares blittable coordinate and density structs, nested in ColorStructs, with sequential
 * layout packed to one byte so their memory layout is fixed for interop. Each coordinate struct is
 * three doubles in declaration order. DENSITYSTRUCT holds nine doubles with subtraction and
 * equality, and MAXDENINFO pairs a double with an int. Only MAXDENINFO is public; the rest are
 * internal.
 */
using System;
using System.Runtime.InteropServices;

namespace ColorLibWrapper
{
    public class ColorStructs {
        /// <summary>
        /// Field order defines the in-memory layout, so reordering or inserting fields changes it;
        /// Pack = 1 adds no padding here because every field is an 8-byte double.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        [Serializable]
        internal struct CIELABCOORD
        {
            public double L;
            public double a;
            public double b;
            /// <summary>
            /// Parameter names match the fields, so this. is needed to assign the fields rather
            /// than the parameters.
            /// </summary>
            public CIELABCOORD(double L, double a, double b) 
            {
                this.L = L;
                this.a = a;
                this.b = b;    
            }

            #region Overrides of Object

            /// <summary>
            /// Returns a <see cref="System.String"/> that represents this instance.
            /// </summary>
            /// <returns>
            /// A <see cref="System.String"/> that represents this instance.
            /// </returns>
            public override String ToString() {
                // Prints with starred labels, for example L* = 50, a* = 10, b* = -5.
                return String.Format("L* = {0}, a* = {1}, b* = {2}", L, a, b);
            }

            #endregion Overrides of Object
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        internal struct XYZCOORD
        {
            public double X;
            public double Y;
            public double Z;
            public XYZCOORD(double X, double Y, double Z) 
            {
                this.X = X;
                this.Y = Y;
                this.Z = Z;
            }
        }

        /// <summary>
        /// Layout order is Y, then x, then y, unlike the X, Y, Z order of XYZCOORD.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        internal struct YXYCOORD
        {
            public double Y;
            public double x;
            public double y;
            public YXYCOORD(double Y, double x, double y) 
            {
                this.Y = Y;
                this.x = x;
                this.y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        internal struct CIELCHCOORD
        {
            public double L;
            public double C;
            public double h;
            public CIELCHCOORD(double L, double C, double h) 
            {
                this.L = L;
                this.C = C;
                this.h = h;
            }

            #region Overrides of Object

            /// <summary>
            /// Returns a <see cref="System.String"/> that represents this instance.
            /// </summary>
            /// <returns>
            /// A <see cref="System.String"/> that represents this instance.
            /// </returns>
            public override String ToString() {
                return String.Format("L* = {0}, C* = {1}, h = {2}", L, C, h);
            }

            #endregion Overrides of Object
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        internal struct CIELUVCOORD
        {
            public double L;
            public double u;
            public double v;
            public CIELUVCOORD(double L, double u, double v) 
            {
                this.L = L;
                this.u = u;
                this.v = v;
            }
        }
		
		/// <summary>
		/// Nine doubles, 72 bytes, laid out in the order v, c, m, y, r, g, b, h1, h2.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode, Pack=1)]
        [Serializable]
        internal struct DENSITYSTRUCT 
        {
            public double v;
            public double c;
            public double m;
            public double y;
            public double r;
            public double g;
            public double b;
            public double h1;
            public double h2;
            public DENSITYSTRUCT(double v, double c, double m, double y, double r, double g, double b, 
                                 double h1, double h2) 
            {
                this.v = v;
                this.c = c;
                this.m = m;
                this.y = y;
                this.r = r;
                this.g = g;
                this.b = b;
                this.h1 = h1;
                this.h2 = h2;
            }

            /// <summary>
            /// Subtracts field by field. result is an unassigned local, and C# requires every field
            /// to be assigned before it is returned, so a field added to the struct must also be
            /// added here or the code won't compile.
            /// </summary>
            public static DENSITYSTRUCT operator - (DENSITYSTRUCT lhs, DENSITYSTRUCT rhs) 
            {
                DENSITYSTRUCT result;
                result.v = lhs.v - rhs.v;
                result.c = lhs.c - rhs.c;
                result.m = lhs.m - rhs.m;
                result.y = lhs.y - rhs.y;
                result.r = lhs.r - rhs.r;
                result.g = lhs.g - rhs.g;
                result.b = lhs.b - rhs.b;
                result.h1 = lhs.h1 - rhs.h1;
                result.h2 = lhs.h2 - rhs.h2;
                return result;
            }

            /// <summary>
            /// Unboxes obj without a type check: null throws NullReferenceException and a boxed
            /// value of any other type throws InvalidCastException.
            /// </summary>
            public override bool Equals(Object obj) 
            {
                DENSITYSTRUCT mDENSITYSTRUCT = (DENSITYSTRUCT) obj;
                // Uses double ==, so a field holding NaN makes the struct unequal to itself,
                // unlike LCh and Lab, which use double.Equals.
                return (  this.v == mDENSITYSTRUCT.v && this.c == mDENSITYSTRUCT.c && this.m == mDENSITYSTRUCT.m &&
                          this.y == mDENSITYSTRUCT.y && this.r == mDENSITYSTRUCT.r && this.g == mDENSITYSTRUCT.g &&
                          this.b == mDENSITYSTRUCT.b && this.h1 == mDENSITYSTRUCT.h1 && this.h2 == mDENSITYSTRUCT.h2);
            }

            public override string ToString() 
            {
                return string.Format("v: {0} c: {1} m: {2} y: {3} r: {4} g: {5} b: {6} h1: {7} h2: {8}", v, c, m, y, r, g, b, h1, h2);
            }

            public bool Equals(DENSITYSTRUCT other)
            {
                return other.v == v && other.c == c && other.m == m && other.y == y && other.r == r && other.g == g && other.b == b && other.h1 == h1 && other.h2 == h2;
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Folds the nine field hashes with the same multiply-by-397-and-XOR pattern
                    // used by LCh and Lab.
                    int result = v.GetHashCode();
                    result = (result*397) ^ c.GetHashCode();
                    result = (result*397) ^ m.GetHashCode();
                    result = (result*397) ^ y.GetHashCode();
                    result = (result*397) ^ r.GetHashCode();
                    result = (result*397) ^ g.GetHashCode();
                    result = (result*397) ^ b.GetHashCode();
                    result = (result*397) ^ h1.GetHashCode();
                    result = (result*397) ^ h2.GetHashCode();
                    return result;
                }
            }

            public static bool operator ==(DENSITYSTRUCT left, DENSITYSTRUCT right)
            {
                // Calls the typed Equals(DENSITYSTRUCT) overload, so the comparison does not box.
                return left.Equals(right);
            }

            public static bool operator !=(DENSITYSTRUCT left, DENSITYSTRUCT right)
            {
                return !left.Equals(right);
            }
        }

        /// <summary>
        /// With Pack = 1 the struct is 12 bytes, the 8-byte double followed directly by the 4-byte
        /// int, instead of 16 with default alignment.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct MAXDENINFO
        {
            public double Value;
            public int nReflIndex;
            
            public MAXDENINFO(double Value, int nReflIndex)
            {
                this.Value = Value;
                this.nReflIndex = nReflIndex;
            }
        }
    }
}
