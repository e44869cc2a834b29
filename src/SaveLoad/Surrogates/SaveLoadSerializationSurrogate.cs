using System.Runtime.Serialization;

namespace Assets.scripts.SaveLoad.Surrogates
{
	/// <summary>
	/// Hands each object of type T to its own ISaveLoad Save and Load. Load may return the live
	/// object it filled in; a null result keeps the instance the formatter created.
	/// </summary>
	public class SaveLoadSerializationSurrogate<T> : ISerializationSurrogate where T : ISaveLoad
	{
		public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
		{
			((T)obj).Save(info);
		}

		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			return ((T)obj).Load(info);
		}
	}
}
