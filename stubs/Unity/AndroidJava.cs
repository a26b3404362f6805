// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy).
// The "Java classes" are the stand-ins for the phone's native side in this folder, found by the
// [JavaClass] name they carry; their public methods are the Java methods. Written from the
// project's calls only.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Marks a class of the stand-ins as the Java class of that name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JavaClassAttribute : Attribute
    {
        public JavaClassAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message)
        {
        }
    }

    public class AndroidJavaObject
    {
        protected readonly Type javaClass;
        private readonly object instance;

        public AndroidJavaObject(string className, params object[] args) : this(className)
        {
            instance = Activator.CreateInstance(javaClass, args.Select(Unwrap).ToArray());
        }

        protected AndroidJavaObject(string className)
        {
            javaClass = typeof(AndroidJavaObject).Assembly.GetTypes()
                .FirstOrDefault(t => t.GetCustomAttribute<JavaClassAttribute>()?.Name == className);
            if (javaClass == null)
            {
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            }
        }

        private AndroidJavaObject(object instance)
        {
            this.instance = instance;
            javaClass = instance.GetType();
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(instance, methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Wrap<ReturnType>(Invoke(instance, methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(null, methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Wrap<ReturnType>(Invoke(null, methodName, args));
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            var field = javaClass.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
            if (field == null)
            {
                throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
            }
            return Wrap<FieldType>(field.GetValue(null));
        }

        private object Invoke(object target, string methodName, object[] args)
        {
            var flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            // A method is chosen by its name and argument count only, taking the first match,
            // while Unity's bridge looks a Java method up by a signature built from the argument
            // types; overloads with the same number of parameters are therefore not told apart
            // here.
            var method = javaClass.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
            }
            return method.Invoke(target, args.Select(Unwrap).ToArray());
        }

        private static object Unwrap(object arg)
        {
            return arg is AndroidJavaObject o && !(o is AndroidJavaClass) ? o.instance : arg;
        }

        private static T Wrap<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject) && value != null)
            {
                return (T)(object)new AndroidJavaObject(value);
            }
            return (T)value;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    /// <summary>
    /// A C# object that implements a Java interface: the native side calls Invoke with the Java
    /// method name, which runs the C# method of that name.
    /// </summary>
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }

        public virtual object Invoke(string methodName, object[] args)
        {
            var method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new AndroidJavaException("java.lang.NoSuchMethodError: " + javaInterface + "." + methodName);
            }
            return method.Invoke(this, args);
        }
    }
}
