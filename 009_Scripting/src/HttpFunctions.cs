/*
 * Provides three script functions, HttpGet, HttpPut and HttpPost, that send an HTTP request
 * through HttpRequest and return the response text to the script as a String value. AddTo
 * registers them in a container. Each GetValue pops its arguments from the evaluator stack in
 * reverse order and then calls a static GetResponse, which C# code can also call directly.
 * Exceptions that HttpRequest reports are returned as text rather than thrown.
 */
using System;
using System.Collections.Generic;
using Obnenex;

namespace Scripting
{
	public class HttpFunctions
	{
		/// <summary>
		/// Registers one new instance of each of the three functions in the given container.
		/// </summary>
		public static void AddTo(Container container)
		{
			// add all functions to the container
			container.AddIdentifier(new HttpGet());
			container.AddIdentifier(new HttpPut());
			container.AddIdentifier(new HttpPost());
		}

		/// <summary>
		/// A class which implements the 'HttpGet' function. This function
		/// HTTP-gets a given URL and returns the result.
		/// </summary>
		public class HttpGet : Function
		{
			public HttpGet() : base("HttpGet", Value.Types.String)
			{
			}

			public override int ArgumentCount
			{
				// Equals the number of values GetValue pops: hostname, httpPort, username,
				// password and url.
				get { return 5; }
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// The last script argument, url, is on top of the stack and is popped first.
				// Popping continues backwards to hostname, which mirrors the parameter order
				// listed in Description.
				var url = stack.PopString().Value;
				var password = stack.PopString().Value;
				var username = stack.PopString().Value;
				var httpPort = stack.PopInt().Value;
				var hostname = stack.PopString().Value;

				return new Scripting.String(GetResponse(hostname, httpPort, username, password, url));
			}

			/// <summary>
			/// Builds a GET request without content. If HttpRequest reports an exception, its
			/// message is returned as "Exception: message"; if ReadResponse returns false, the
			/// result is an empty string.
			/// </summary>
			public static string GetResponse(string hostname, int httpPort, string username, string password, string url)
			{
				string response = "";
				var request = new HttpRequest(hostname, httpPort, username, password, HttpRequest.Types.GET, url, null, null);
				Exception exception;
				var webResponse = request.GetResponse(out exception);
				if (exception != null)
				{
					response = string.Format("Exception: {0}", exception.Message);
				}
				else
				{
					if (!request.ReadResponse(webResponse, out response))
					{
						// The out value is replaced with an empty string whenever ReadResponse
						// returns false.
						response = "";
					}
				}
				return response;
			}

			public override FunctionDescription Description
			{
				get
				{
					// The description is rebuilt on each access, and its parameters follow the
					// order in which scripts pass the arguments.
					return new FunctionDescription(this, "HTTP GET a page.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("hostname", Value.Types.String, "the server hostname or IP address"),
							new FunctionDescription.Parameter("httpPort", Value.Types.Int, "TCP port to use for the call (default 80)"),
							new FunctionDescription.Parameter("username", Value.Types.String, "username to login with (or empty for no login)"),
							new FunctionDescription.Parameter("password", Value.Types.String, "password to login with (or empty for no login)"),
							new FunctionDescription.Parameter("url", Value.Types.String, "the url to send to the server"),
						},
						new FunctionDescription.Parameter("absValue", Type, "the absolute value of the given parameter"));
				}
			}
		}

		/// <summary>
		/// A class which implements the 'HttpPut' function. This function
		/// HTTP-puts a given URL and returns the result.
		/// </summary>
		public class HttpPut : Function
		{
			public HttpPut() : base("HttpPut", Value.Types.String)
			{
			}

			public override int ArgumentCount
			{
				// One more than HttpGet because of the content argument, which is passed last.
				get { return 6; }
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// content is the last argument, so it sits on top of the stack and is popped
				// before url.
				var content = stack.PopString().Value;
				var url = stack.PopString().Value;
				var password = stack.PopString().Value;
				var username = stack.PopString().Value;
				var httpPort = stack.PopInt().Value;
				var hostname = stack.PopString().Value;

				return new Scripting.String(GetResponse(hostname, httpPort, username, password, url, content));
			}

			/// <summary>
			/// Same flow as HttpGet.GetResponse, but the request uses PUT and carries content.
			/// </summary>
			public static string GetResponse(string hostname, int httpPort, string username, string password, string url, string content)
			{
				string response = "";
				var request = new HttpRequest(hostname, httpPort, username, password, HttpRequest.Types.PUT, url, content, null);
				Exception exception;
				var webResponse = request.GetResponse(out exception);
				if (exception != null)
				{
					response = string.Format("Exception: {0}", exception.Message);
				}
				else
				{
					if (!request.ReadResponse(webResponse, out response))
					{
						response = "";
					}
				}
				return response;
			}

			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "HTTP PUT a page.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("hostname", Value.Types.String, "the server hostname or IP address"),
							new FunctionDescription.Parameter("httpPort", Value.Types.Int, "TCP port to use for the call (default 80)"),
							new FunctionDescription.Parameter("username", Value.Types.String, "username to login with (or empty for no login)"),
							new FunctionDescription.Parameter("password", Value.Types.String, "password to login with (or empty for no login)"),
							new FunctionDescription.Parameter("url", Value.Types.String, "the url to send to the server"),
							new FunctionDescription.Parameter("content", Value.Types.String, "the content to send to the server"),
						},
						new FunctionDescription.Parameter("absValue", Type, "the absolute value of the given parameter"));
				}
			}
		}


		/// <summary>
		/// A class which implements the 'HttpPost' function. This function
		/// HTTP-POSTs a given URL and returns the result.
		/// </summary>
		public class HttpPost : Function
		{
			public HttpPost() : base("HttpPost", Value.Types.String)
			{
			}

			public override int ArgumentCount
			{
				// Six pops below: the five HttpGet arguments plus content.
				get { return 6; }
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				var content = stack.PopString().Value;
				var url = stack.PopString().Value;
				var password = stack.PopString().Value;
				var username = stack.PopString().Value;
				var httpPort = stack.PopInt().Value;
				var hostname = stack.PopString().Value;

				return new Scripting.String(GetResponse(hostname, httpPort, username, password, url, content));
			}

			/// <summary>
			/// Same flow as the PUT variant; only the request method differs.
			/// </summary>
			public static string GetResponse(string hostname, int httpPort, string username, string password, string url, string content)
			{
				string response = "";
				var request = new HttpRequest(hostname, httpPort, username, password, HttpRequest.Types.POST, url, content, null);
				Exception exception;
				var webResponse = request.GetResponse(out exception);
				if (exception != null)
				{
					response = string.Format("Exception: {0}", exception.Message);
				}
				else
				{
					if (!request.ReadResponse(webResponse, out response))
					{
						response = "";
					}
				}
				return response;
			}

			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "HTTP POST a page.",
						new List<FunctionDescription.Parameter>()
						{
							new FunctionDescription.Parameter("hostname", Value.Types.String, "the server hostname or IP address"),
							new FunctionDescription.Parameter("httpPort", Value.Types.Int, "TCP port to use for the call (default 80)"),
							new FunctionDescription.Parameter("username", Value.Types.String, "username to login with (or empty for no login)"),
							new FunctionDescription.Parameter("password", Value.Types.String, "password to login with (or empty for no login)"),
							new FunctionDescription.Parameter("url", Value.Types.String, "the url to send to the server"),
							new FunctionDescription.Parameter("content", Value.Types.String, "the content to send to the server"),
						},
						new FunctionDescription.Parameter("absValue", Type, "the absolute value of the given parameter"));
				}
			}
		}
	}
}
