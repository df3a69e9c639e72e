using System;

namespace GalviRen {
	/// <summary>
	/// No usable name of a file or directory could be made.
	/// </summary>
	public class DirectoryOrFileNameException : Exception {
		/// <summary>
		/// Thrown by UniqueName when every numbered suffix of the allowed width is taken.
		/// </summary>
		public DirectoryOrFileNameException(string msg) : base(msg) { }
	}
}
