using System.Threading;
using UnityEngine;

namespace SimpleFileBrowser
{
	public class FBPermissionCallbackAndroid : AndroidJavaProxy
	{
		public int Result { get; private set; }

		private object threadLock;

		public FBPermissionCallbackAndroid( object threadLock ) : base( "com.yasirkula.unity.FileBrowserPermissionReceiver" )
		{
			this.threadLock = threadLock;
			// -1 means no answer from the native side yet.
			Result = -1;
		}

		// Callback triggered by the native plugin
		public void OnPermissionResult( int result )
		{
			Result = result;

			// Resume the thread that requested permission
			lock( threadLock )
			{
				// Pulse inside the lock wakes one thread waiting on threadLock; Result is set
				// first so that thread reads the answer.
				Monitor.Pulse( threadLock );
			}
		}
	}
}
