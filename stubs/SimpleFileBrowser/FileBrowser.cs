// Stand-in for the Simple File Browser plug-in's FileBrowser: a save or load dialog stays open with its
// callbacks until the host answers it with a path (as a person picking a file would) or cancels it; an
// exception in a callback is logged and the scene goes on, as from the plug-in's buttons.
namespace SimpleFileBrowser
{
	public static class FileBrowser
	{
		public delegate void OnSuccess( string path );
		public delegate void OnCancel();

		private static OnSuccess onSuccess;
		private static OnCancel onCancel;

		public static bool IsOpen { get; private set; }

		public static bool ShowSaveDialog( OnSuccess onSuccess, OnCancel onCancel, bool folderMode = false, string initialPath = null, string title = "Save", string saveButtonText = "Save" )
		{
			return ShowDialog( onSuccess, onCancel, folderMode, initialPath, title, saveButtonText );
		}

		public static bool ShowLoadDialog( OnSuccess onSuccess, OnCancel onCancel, bool folderMode = false, string initialPath = null, string title = "Load", string loadButtonText = "Select" )
		{
			return ShowDialog( onSuccess, onCancel, folderMode, initialPath, title, loadButtonText );
		}

		private static bool ShowDialog( OnSuccess success, OnCancel cancel, bool folderMode, string initialPath, string title, string buttonText )
		{
			if( IsOpen )
				return false;

			onSuccess = success;
			onCancel = cancel;
			IsOpen = true;
			UnityEngine.Debug.Log( "FileBrowser: " + title + " dialog opened at " + initialPath + ( folderMode ? " (folders)" : "" ) + ", button " + buttonText );
			return true;
		}

		/// <summary>The host's answer: the picked path goes to the dialog's success callback.</summary>
		public static void AnswerWithPath( string path )
		{
			if( !IsOpen )
				return;

			OnSuccess success = onSuccess;
			Close();
			if( success != null )
				UnityHost.Engine.Guard( () => success( path ) );
		}

		public static void Cancel()
		{
			if( !IsOpen )
				return;

			OnCancel cancel = onCancel;
			Close();
			if( cancel != null )
				UnityHost.Engine.Guard( () => cancel() );
		}

		private static void Close()
		{
			IsOpen = false;
			onSuccess = null;
			onCancel = null;
		}
	}
}
