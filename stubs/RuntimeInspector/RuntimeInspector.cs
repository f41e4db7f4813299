// Stand-in for the Runtime Inspector & Hierarchy plug-in's RuntimeInspector panel: holds the inspected
// object and logs what it is asked to inspect.
namespace RuntimeInspectorNamespace
{
	public class RuntimeInspector : UnityEngine.MonoBehaviour
	{
		private object inspectedObject;

		public object InspectedObject { get { return inspectedObject; } }

		public void Inspect( object obj )
		{
			inspectedObject = obj;
			UnityEngine.Debug.Log( "RuntimeInspector: inspecting " + ( obj != null ? obj.GetType().Name : "nothing" ) );
		}
	}
}
