/*
 * Immutable value that pairs a type, a method and a RuntimeInspectorButtonAttribute; the
 * constructor sets all three read-only fields, which cannot change afterwards.
 */
using System;
using System.Reflection;

namespace RuntimeInspectorNamespace
{
	public struct ExposedExtensionMethodHolder
	{
		public readonly Type extendedType;
		public readonly MethodInfo method;
		public readonly RuntimeInspectorButtonAttribute properties;

		public ExposedExtensionMethodHolder( Type extendedType, MethodInfo method, RuntimeInspectorButtonAttribute properties )
		{
			this.extendedType = extendedType;
			this.method = method;
			this.properties = properties;
		}
	}
}
