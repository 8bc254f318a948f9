namespace A {
	using SympholightCore.Http.Core;

	/// <summary>
	/// A request handler that can also answer a request as not logged in.
	/// </summary>
	internal interface IUnauthenticatedRequestHandler {
		void HandleUnauthenticated(HttpContext context);
	}
}
