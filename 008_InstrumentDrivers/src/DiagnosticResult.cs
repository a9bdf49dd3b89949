/*
 * Pairs a diagnostic's name with the service result object it produced, and gives the pair value
 * equality and a one-line text form. Equality and hashing both use the name and the result object,
 * so two instances match only when both fields compare equal.
 */
using System;
using System.Text;
using InstrumentDrivers.InstrumentDriverService;

namespace InstrumentDrivers
{
    public class DiagnosticResult : IDiagnosticResult
    {
        readonly string _diagnosticName;
        readonly DiagnosticResultDTO _resultDTO;

        public DiagnosticResult(string diagnosticName, DiagnosticResultDTO resultDto)
        {
            _diagnosticName = diagnosticName;
            _resultDTO = resultDto;
        }

        public string DiagnosticName
        {
            get { return _diagnosticName; }
        }

        public DiagnosticResultDTO ResultDto
        {
            get { return _resultDTO; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("Name: ").Append(_diagnosticName).Append(" ");
            sb.Append("Passed: ").Append(ResultDto.testPassed).Append(" ");
            sb.Append("Passed Specified: ").Append(ResultDto.testPassedSpecified).Append(" ");
            sb.Append("ExtendedData: ");
            // Each extendedData entry is followed by a space; a null array here makes the foreach
            // throw a NullReferenceException.
            foreach (String s in ResultDto.extendedData)
            {
                sb.Append(s).Append(" ");
            }
            return sb.ToString();
        }


        public bool Equals(DiagnosticResult other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The result object is compared with object.Equals, which is reference comparison
            // unless its type overrides Equals.
            return Equals(other._diagnosticName, _diagnosticName) && Equals(other._resultDTO, _resultDTO);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type check rather than 'is', so an instance of a derived type never equals a
            // DiagnosticResult.
            if (obj.GetType() != typeof (DiagnosticResult)) return false;
            return Equals((DiagnosticResult) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = (_diagnosticName != null ? _diagnosticName.GetHashCode() : 0);
                // Multiplying by 397 before the XOR keeps equal field hashes from cancelling to
                // zero; unchecked lets the product wrap instead of throwing on overflow.
                result = (result*397) ^ (_resultDTO != null ? _resultDTO.GetHashCode() : 0);
                return result;
            }
        }
    }
}
