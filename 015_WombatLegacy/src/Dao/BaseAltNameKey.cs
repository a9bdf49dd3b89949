/*
 * Combines a colorant file name, a can size and a base name into one key whose three readonly
 * fields fix its identity, so two separately built keys with equal parts compare equal. Equals and
 * GetHashCode read the same three fields, which keeps equal keys hashing alike. ToString only
 * formats them.
 */
using System;
using SoldaTix.CanSizes;

namespace WombatLegacy.Dao {
    public class BaseAltNameKey {
        private readonly string _colorantFile;
        private readonly ICanSize _canSize;
        private readonly string _baseName;

        public BaseAltNameKey(string colorantFile, ICanSize canSize, string baseName) {
            _colorantFile = colorantFile;
            _canSize = canSize;
            _baseName = baseName;
        }

        public bool Equals(BaseAltNameKey other) {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other._colorantFile, _colorantFile) && Equals(other._canSize, _canSize) && Equals(other._baseName, _baseName);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so an instance of a derived type never equals this
            // one.
            if (obj.GetType() != typeof (BaseAltNameKey)) return false;
            return Equals((BaseAltNameKey) obj);
        }

        public override string ToString() {
            return String.Format("ColorantFile: {0}, CanSize: {1}, BaseName: {2}", _colorantFile, _canSize, _baseName);
        }

        public override int GetHashCode() {
            unchecked {
                int result = _colorantFile != null ? _colorantFile.GetHashCode() : 0;
                result = (result*397) ^ (_canSize != null ? _canSize.GetHashCode() : 0);
                result = (result*397) ^ (_baseName != null ? _baseName.GetHashCode() : 0);
                return result;
            }
        }
    }
}
