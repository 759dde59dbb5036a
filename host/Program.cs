using System;
using System.IO;

namespace ReKillers.Host
{
	public static class Program
	{
		// dotnet run --project host -- SCRIPT   (or the script on standard input)
		public static int Main(string[] args)
		{
			TextReader script = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			Host.Boot();
			string line;
			while ((line = script.ReadLine()) != null)
			{
				Host.Run(line);
			}
			return 0;
		}
	}
}
