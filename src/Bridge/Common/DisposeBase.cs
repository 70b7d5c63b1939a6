using System;
using System.Collections.Generic;

namespace lorrevia.com.Bridge.Common
{
	/// <summary>
	/// Base of a disposable class: Dispose runs the release methods registered with AddRelease,
	/// once.
	/// </summary>
	public abstract class DisposeBase : IDisposable
	{
		private List<ReleaseMethod> m_ReleaseMethods = new List<ReleaseMethod>();
		private bool m_Disposed;

		/// <summary>
		/// Registers a method that Dispose runs.
		/// </summary>
		/// <param name="inReleaseMethod"></param>
		protected void AddRelease(ReleaseMethod inReleaseMethod)
		{
			m_ReleaseMethods.Add(inReleaseMethod);
		}

		/// <summary>
		/// Runs the registered release methods; a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if(m_Disposed) return;
			m_Disposed = true;
			foreach(ReleaseMethod releaseMethod in m_ReleaseMethods)
			{
				releaseMethod();
			}
		}
	}
}
