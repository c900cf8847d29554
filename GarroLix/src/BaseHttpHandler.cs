using System;
using System.Web;

namespace GarroLix
{
	/// <summary>
	/// Base of the HTTP handlers of the web app: checks the request's parameters and, where the
	/// handler asks for it, that the user is logged in, lets the handler write the answer and sends
	/// it with the handler's content type.
	/// </summary>
	public abstract class BaseHttpHandler : IHttpHandler
	{
		/// <summary>
		/// True when only logged-in users may call the handler.
		/// </summary>
		public abstract bool RequiresAuthentication { get; }

		/// <summary>
		/// The MIME type of the answer; read after HandleRequest, so the handler can choose it while
		/// it writes (the answer is buffered until the request ends).
		/// </summary>
		public abstract string ContentMimeType { get; }

		/// <summary>
		/// False when the request's parameters are not usable: the answer is then 400 Bad Request.
		/// </summary>
		public abstract bool ValidateParameters(HttpContext context);

		/// <summary>
		/// Writes the answer to the request.
		/// </summary>
		protected abstract void HandleRequest(HttpContext context);

		/// <summary>
		/// A new handler serves each request (handlers keep per-request state).
		/// </summary>
		public virtual bool IsReusable
		{
			get { return false; }
		}

		/// <summary>
		/// Answers the request: 401 when it needs a logged-in user and has none, 400 when its
		/// parameters are not valid, else what HandleRequest writes.
		/// </summary>
		public void ProcessRequest(HttpContext context)
		{
			if (RequiresAuthentication && (context.User == null || !context.User.Identity.IsAuthenticated))
			{
				context.Response.StatusCode = 401;
				context.Response.StatusDescription = "Unauthorized";
				return;
			}

			if (!ValidateParameters(context))
			{
				context.Response.StatusCode = 400;
				context.Response.StatusDescription = "Bad Request";
				return;
			}

			HandleRequest(context);
			context.Response.ContentType = ContentMimeType;
		}
	}
}
