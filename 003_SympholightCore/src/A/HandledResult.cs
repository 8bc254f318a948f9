/*
 * Marker result that makes Menu and ContentManager return early, sending no page.
 */
namespace A {
	internal class HandledResult : MenuResult { }
}
