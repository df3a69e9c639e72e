using System;

namespace GalviRen {
public static class Enums {
	
	/// <summary>
	/// Returns all values in an T[] returned by Enum.GetValues
	/// </summary>
	public static T[] GetAllValuesOf<T>() {
		return (T[])Enum.GetValues(typeof(T));
	}
	
}
}
