/*
 * Plain value type that holds a version string with its build and patch numbers.
 */
using System;

namespace CydaNix.Util
{
	public struct VersionObject
	{
		public string Version;
		public int BuildNumber;
		public int PatchNumber;
	}
}
