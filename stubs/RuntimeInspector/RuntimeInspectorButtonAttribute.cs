// Stand-in for the Runtime Inspector & Hierarchy plug-in's RuntimeInspectorButtonAttribute: marks a
// method shown as a button in the inspector.
using System;

namespace RuntimeInspectorNamespace
{
	[AttributeUsage( AttributeTargets.Method, AllowMultiple = false, Inherited = true )]
	public class RuntimeInspectorButtonAttribute : Attribute
	{
	}
}
