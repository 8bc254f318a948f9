namespace A {
	/// <summary>
	/// A result of a menu module: a page (<see cref="PageResult" />) or a response the module
	/// already sent (<see cref="HandledResult" />).
	/// </summary>
	internal abstract class MenuResult { }
}
