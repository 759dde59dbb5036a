// Stand-in for UnityEngine.Application, Screen and SystemInfo: LoadLevel asks Engine for the scene at the frame's end.
namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static bool genuine = true;
		public static bool genuineCheckAvailable = false;

		public static void LoadLevel(string name)
		{
			Engine.RequestLevel(name);
		}
	}

	public static class Screen
	{
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static int width = 1280;
		public static int height = 720;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier = "rekillers-host";
	}
}
