using System.Reflection;
using System.Runtime.Serialization;

namespace Assets.scripts.SaveLoad.Surrogates
{
	/// <summary>
	/// Hands each object of type T to its own ISaveLoad Save and to the Load that T declares (a
	/// StealthBomber's or Satellite's own Load hides Aircraft's, which the interface would reach).
	/// Load may return the live object it filled in; a null result keeps the instance the formatter created.
	/// </summary>
	public class SaveLoadSerializationSurrogate<T> : ISerializationSurrogate where T : ISaveLoad
	{
		static readonly MethodInfo load = typeof(T).GetMethod("Load", new[] { typeof(SerializationInfo) });

		public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
		{
			((T)obj).Save(info);
		}

		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			return SaveLoadUtil.SkipsLoad(obj) ? null : load.Invoke(obj, new object[] { info });
		}
	}
}
