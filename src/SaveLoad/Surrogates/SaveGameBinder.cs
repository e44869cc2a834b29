using System;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

namespace Assets.scripts.SaveLoad.Surrogates
{
	/// <summary>
	/// Binds only the types a save holds: the game's own, the engine's value types and textures, the
	/// framework's primitives, System.Random and the generic collections of those. Any other type in
	/// a save file is refused, so a foreign file cannot make the formatter build it.
	/// </summary>
	public class SaveGameBinder : SerializationBinder
	{
		static readonly string[] collections = { "System.Collections.Generic.List`1", "System.Collections.Generic.Queue`1", "System.Collections.Generic.Dictionary`2",
			"System.Collections.Generic.KeyValuePair`2", "System.Collections.Generic.GenericEqualityComparer`1",
			"System.Collections.Generic.EnumEqualityComparer`1", "System.Collections.Generic.ObjectEqualityComparer`1" };

		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if (type == null || !Allowed(type))
				throw new SerializationException("A save may not hold " + typeName);
			return type;
		}

		static bool Allowed(Type type)
		{
			if (type.IsArray)
				return Allowed(type.GetElementType());
			if (type.IsGenericType && !type.IsGenericTypeDefinition)
				return Allowed(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(Allowed);
			return type.Assembly == typeof(SaveGameBinder).Assembly || type.IsPrimitive || type == typeof(string) || type == typeof(System.Random)
				|| type.Assembly == typeof(Vector3).Assembly && (type.IsValueType || type == typeof(Texture2D)) || collections.Contains(type.FullName);
		}
	}
}
