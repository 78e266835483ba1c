// Stand-in for Mono.Android's Java.Lang, Java.IO, Java.Interop and Android.Runtime types: plain CLR objects, no JNI.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2,
		DoNotRegister = 16,
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property
		| AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Struct, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
			Name = name;
		}

		public RegisterAttribute(string name, string signature, string connector)
		{
			Name = name;
			Signature = signature;
			Connector = connector;
		}

		public string Name { get; }
		public string Signature { get; set; }
		public string Connector { get; set; }
		public bool DoNotGenerateAcw { get; set; }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}

	public class RaiseThrowableEventArgs : EventArgs
	{
		public RaiseThrowableEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; }
		public bool Handled { get; set; }
	}

	public static class AndroidEnvironment
	{
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

		/// <summary>Host hook: hands an unhandled exception to the subscribers, as Mono.Android does.</summary>
		public static bool RaiseUnhandledException(Exception e)
		{
			var args = new RaiseThrowableEventArgs(e);
			UnhandledExceptionRaiser?.Invoke(null, args);
			return args.Handled;
		}
	}
}

namespace Java.Interop
{
	public static class TypeManager
	{
		static readonly List<string> _packages = new List<string>();

		public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
		{
			// The lookup converters are ignored; only the package names are stored, and nothing
			// here reads them.
			_packages.AddRange(packages);
		}

		/// <summary>The mappings are pairs "java/type:Managed.Type, Assembly"; unknown types give null.</summary>
		public static string LookupTypeMapping(string[] mappings, string javaType)
		{
			foreach (var m in mappings)
			{
				var i = m.IndexOf(':');
				if (i > 0 && m.Substring(0, i) == javaType)
				{
					return m.Substring(i + 1);
				}
			}
			return null;
		}
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute()
		{
		}

		public ExportAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}

namespace Java.Lang
{
	using Android.Runtime;

	public class Object : IJavaObject, IDisposable
	{
		public Object()
		{
		}

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
		}

		/// <summary>
		/// No JNI peer exists, so every object reports a zero handle, unlike Mono.Android, where a
		/// live object carries the handle of its Java instance.
		/// </summary>
		public IntPtr Handle => IntPtr.Zero;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Nothing is released here, since there is no Java peer to free.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}

		public static implicit operator Object(int value) => new Integer(value);
		public static implicit operator Object(long value) => new Long(value);
		public static implicit operator Object(bool value) => new Boolean(value);
		public static implicit operator Object(float value) => new Float(value);
		public static implicit operator Object(double value) => new Double(value);
		public static implicit operator Object(string value) => value == null ? null : new String(value);

		public static explicit operator int(Object value) => ((Integer)value).IntValue();
		public static explicit operator long(Object value) => ((Long)value).LongValue();
		public static explicit operator bool(Object value) => ((Boolean)value).BooleanValue();
		public static explicit operator float(Object value) => ((Float)value).FloatValue();
		public static explicit operator double(Object value) => ((Double)value).DoubleValue();
		public static explicit operator string(Object value) => value?.ToString();
	}

	public sealed class Integer : Object
	{
		readonly int _value;
		public Integer(int value) { _value = value; }
		public int IntValue() => _value;
		public override string ToString() => _value.ToString();
		public override bool Equals(object obj) => obj is Integer i && i._value == _value;
		public override int GetHashCode() => _value;
	}

	public sealed class Long : Object
	{
		readonly long _value;
		public Long(long value) { _value = value; }
		public long LongValue() => _value;
		public override string ToString() => _value.ToString();
		public override bool Equals(object obj) => obj is Long l && l._value == _value;
		public override int GetHashCode() => _value.GetHashCode();
	}

	public sealed class Boolean : Object
	{
		readonly bool _value;
		public Boolean(bool value) { _value = value; }
		public bool BooleanValue() => _value;
		/// <summary>
		/// This gives the Java spellings "true" and "false" rather than .NET's "True" and "False".
		/// </summary>
		public override string ToString() => _value ? "true" : "false";
		public override bool Equals(object obj) => obj is Boolean b && b._value == _value;
		public override int GetHashCode() => _value.GetHashCode();
	}

	public sealed class Float : Object
	{
		readonly float _value;
		public Float(float value) { _value = value; }
		public float FloatValue() => _value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		public override bool Equals(object obj) => obj is Float f && f._value == _value;
		public override int GetHashCode() => _value.GetHashCode();
	}

	public sealed class Double : Object
	{
		readonly double _value;
		public Double(double value) { _value = value; }
		public double DoubleValue() => _value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		public override bool Equals(object obj) => obj is Double d && d._value == _value;
		public override int GetHashCode() => _value.GetHashCode();
	}

	public interface ICharSequence : IJavaObject, IEnumerable<char>
	{
		char CharAt(int index);
		int Length();
		string ToString();
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string _value;

		public String(string value)
		{
			_value = value ?? "";
		}

		public char CharAt(int index) => _value[index];
		public int Length() => _value.Length;
		public override string ToString() => _value;
		public override bool Equals(object obj) => obj is String s && s._value == _value;
		public override int GetHashCode() => _value.GetHashCode();
		public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => _value.GetEnumerator();
	}

	public sealed class Class : Object
	{
		Class(Type type)
		{
			Type = type;
		}

		internal Type Type { get; }

		public static Class FromType(Type type) => new Class(type);
	}

	public class Throwable : System.Exception, IJavaObject
	{
		public Throwable()
		{
		}

		public Throwable(string message) : base(message)
		{
		}

		public Throwable(string message, System.Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Like Object, a Throwable has a zero handle and Dispose does nothing.
		/// </summary>
		public IntPtr Handle => IntPtr.Zero;

		public void Dispose()
		{
		}

		public static Throwable FromException(System.Exception e)
		{
			return e as Throwable ?? new Throwable(e.Message, e);
		}
	}

	public class Exception : Throwable
	{
		public Exception()
		{
		}

		public Exception(string message) : base(message)
		{
		}
	}

	public class RuntimeException : Exception
	{
		public RuntimeException()
		{
		}

		public RuntimeException(string message) : base(message)
		{
		}
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string pathname)
		{
			Path = pathname;
		}

		public File(File parent, string child)
		{
			Path = System.IO.Path.Combine(parent.Path, child);
		}

		public string Path { get; }
		public string AbsolutePath => System.IO.Path.GetFullPath(Path);

		public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

		public bool Mkdirs()
		{
			if (System.IO.Directory.Exists(Path))
			{
				return false;
			}
			// Java's mkdirs returns false when creation fails, but Directory.CreateDirectory
			// throws instead, so a failure surfaces here as an exception.
			System.IO.Directory.CreateDirectory(Path);
			return true;
		}

		/// <summary>
		/// Both always return true and change no file permissions, where Java changes them and
		/// returns false on failure.
		/// </summary>
		public bool SetReadable(bool readable) => true;
		public bool SetWritable(bool writable) => true;

		public override string ToString() => Path;
	}
}
