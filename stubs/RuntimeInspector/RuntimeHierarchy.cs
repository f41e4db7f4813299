// Stand-in for the Runtime Inspector & Hierarchy plug-in's RuntimeHierarchy panel: holds whether the
// Unity scenes are listed.
namespace RuntimeInspectorNamespace
{
	public class RuntimeHierarchy : UnityEngine.MonoBehaviour
	{
		public bool ExposeUnityScenes;
	}
}
