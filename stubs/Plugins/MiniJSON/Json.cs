// Stand-in for MiniJSON: Json.Serialize handed on to the framework's JavaScriptSerializer (System.Web.Extensions).
namespace MiniJSON
{
	public static class Json
	{
		public static string Serialize(object obj)
		{
			return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(obj);
		}
	}
}
