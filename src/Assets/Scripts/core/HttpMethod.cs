/*
 * Named HTTP verbs. Get and Post are shared instances, and ToString yields the verb text, such as
 * "GET".
 */
namespace drataVio.core
{
	public class HttpMethod
	{
		public static readonly HttpMethod Get = new HttpMethod("GET");

		public static readonly HttpMethod Post = new HttpMethod("POST");

		private readonly string _name;

		public HttpMethod(string name)
		{
			_name = name;
		}

		public override string ToString()
		{
			return _name;
		}
	}
}
