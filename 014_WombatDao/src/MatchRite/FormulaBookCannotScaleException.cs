using System;
using SoldaTix.CanSizes;

namespace WombatDao.MatchRite
{
    /// <summary>
    /// A formula stored for one can size cannot be scaled to the requested can size.
    /// </summary>
    public class FormulaBookCannotScaleException : Exception
    {
        public FormulaBookCannotScaleException(ICanSize nativeCanSize, ICanSize requestedCanSize)
            : base(string.Format("The formula for can size [{0}] cannot be scaled to can size [{1}]",
                                 nativeCanSize == null ? "" : nativeCanSize.Name, requestedCanSize == null ? "" : requestedCanSize.Name))
        {
            NativeCanSize = nativeCanSize;
            RequestedCanSize = requestedCanSize;
        }

        public ICanSize NativeCanSize { get; private set; }

        public ICanSize RequestedCanSize { get; private set; }
    }
}
