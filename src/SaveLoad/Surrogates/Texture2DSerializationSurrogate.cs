using System.Runtime.Serialization;
using UnityEngine;

namespace Assets.scripts.SaveLoad.Surrogates
{
	/// <summary>
	/// Keeps a texture as its PNG bytes; loading builds a new texture from them (LoadImage takes the image's size).
	/// </summary>
	public class Texture2DSerializationSurrogate : ISerializationSurrogate
	{
		public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
		{
			info.AddValue("png", ((Texture2D)obj).EncodeToPNG());
		}

		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			Texture2D tex = new Texture2D(2, 2);
			tex.LoadImage((byte[])info.GetValue("png", typeof(byte[])));
			return tex;
		}
	}
}
