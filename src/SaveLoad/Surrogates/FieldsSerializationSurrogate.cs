using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Assets.scripts.SaveLoad.Surrogates
{
	/// <summary>
	/// Writes every instance field of the type by its name and restores the fields into the object
	/// the formatter created, for types that are not serializable themselves.
	/// </summary>
	public class FieldsSerializationSurrogate : ISerializationSurrogate
	{
		readonly FieldInfo[] fields;

		public FieldsSerializationSurrogate(Type type)
		{
			fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}

		public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
		{
			foreach (FieldInfo field in fields)
				info.AddValue(field.Name, field.GetValue(obj));
		}

		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			foreach (FieldInfo field in fields)
				field.SetValue(obj, info.GetValue(field.Name, field.FieldType));
			return obj;
		}
	}

	public class Vector3SerializationSurrogate : FieldsSerializationSurrogate
	{
		public Vector3SerializationSurrogate() : base(typeof(UnityEngine.Vector3)) {}
	}

	public class QuaternionSerializationSurrogate : FieldsSerializationSurrogate
	{
		public QuaternionSerializationSurrogate() : base(typeof(UnityEngine.Quaternion)) {}
	}

	public class ColorSerializationSurrogate : FieldsSerializationSurrogate
	{
		public ColorSerializationSurrogate() : base(typeof(UnityEngine.Color)) {}
	}

	/// <summary>
	/// System.Random is not serializable on Mono; its state fields (whatever this runtime names
	/// them) are kept as they are, so the loaded generator goes on with the saved sequence.
	/// </summary>
	public class RandomSerializationSurrogate : FieldsSerializationSurrogate
	{
		public RandomSerializationSurrogate() : base(typeof(System.Random)) {}
	}
}
