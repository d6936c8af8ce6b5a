// Stand-in for the game engine (UnityEngine): enums and attributes.
using System;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		HideAndDontSave = 61
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum Space { World = 0, Self = 1 }
	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum FilterMode { Bilinear = 1 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
	public enum TextAnchor { MiddleCenter = 4 }
	public enum TextAlignment { Left, Center, Right }

	public enum RuntimePlatform
	{
		WindowsPlayer = 2, IPhonePlayer = 8
	}

	public enum SystemLanguage
	{
		Bulgarian = 4, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9, English = 10, Finnish = 13, French = 14, German = 15,
		Hungarian = 18, Italian = 21, Japanese = 22, Korean = 23, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
		Russian = 30, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Unknown = 42
	}

	public enum KeyCode
	{
		Escape = 27, Space = 32, Alpha1 = 49, A = 97, D = 100, G = 103, M = 109, S = 115, W = 119, RightArrow = 275, LeftArrow = 276,
		RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, LeftWindows = 311, RightWindows = 312
	}

	// Attributes: markers only, except SerializeField (Instantiate copies such fields) and RequireComponent
	// (AddComponent adds the required components first).
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// Holds at most two types, while Unity also offers a three-type constructor and a third
		/// field, m_Type2.
		/// </summary>
		public Type m_Type0, m_Type1;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		/// <summary>
		/// The menu name is dropped here, while Unity keeps it in the componentMenu property.
		/// </summary>
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		/// <summary>
		/// The bounds are dropped here, while Unity stores them in the public min and max fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}
}
