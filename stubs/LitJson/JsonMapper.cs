// Stand-in for the LitJson package: hands on to System.Text.Json (public fields included, names case-sensitive).
using System.Text.Json;

namespace LitJson
{
	public static class JsonMapper
	{
		static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static T ToObject<T>(string json)
		{
			return JsonSerializer.Deserialize<T>(json, options);
		}
	}
}
