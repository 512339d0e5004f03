// Stand-in for UnityEngine (Android interop): AndroidJavaClass/AndroidJavaObject as "not on Android" — objects can be made and asked, answers are empty (an empty object, 0, null)
namespace UnityEngine
{
	public class AndroidJavaObject : System.IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		static T Empty<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default;

		public T Call<T>(string methodName, params object[] args) => Empty<T>();
		public T Get<T>(string fieldName) => Empty<T>();
		public T GetStatic<T>(string fieldName) => Empty<T>();
		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
