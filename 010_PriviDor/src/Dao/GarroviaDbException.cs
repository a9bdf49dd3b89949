/*
 * Exception carrying a message plus an integer error number, readable through ErrorNumber.
 */
using System;

namespace PriviDor.Dao {
	public class GarroviaDbException : Exception {
		readonly int _errorNumber;

		public GarroviaDbException(string message, int errorNumber) : base(message) {
			_errorNumber = errorNumber;
		}

		public int ErrorNumber {
			get { return _errorNumber; }
		}
	}
}
