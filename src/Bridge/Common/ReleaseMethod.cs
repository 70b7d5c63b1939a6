namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// A method that DisposeBase runs when the object is disposed.
	/// </summary>
	public delegate void ReleaseMethod();
}
