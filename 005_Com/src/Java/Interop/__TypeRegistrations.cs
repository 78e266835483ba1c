/*
 * Registers Java package type mappings with TypeManager; here both arrays are empty, so no
 * packages are registered.
 */
using System;

namespace Java.Interop {

	class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages(
				new string[] {  },
				new Converter <string, Type> [] {  }
			);
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			string simple = TypeManager.LookupTypeMapping (mappings, javaType);
			// An unmapped Java type yields null before Type.GetType is reached.
			if (simple == null) {
				return null;
			}

			return Type.GetType (simple);
		}
	}
}
