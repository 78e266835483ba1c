// Stand-in for the phone: the console where the user types one command a line and sees the screen after each.
using System;
using System.IO;

namespace Device
{
	public static class Program
	{
		/// <summary>Argument: the phone's data folder (default ~/.mathpad-device). EDU_BASE_URL points the app at a server.</summary>
		public static int Main(string[] args)
		{
			var dataDirectory = args.Length > 0 ? args[0]
				: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".mathpad-device");
			using (var phone = Phone.Start(dataDirectory))
			{
				Console.Write(phone.Screen);
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					if (line.Trim().Length == 0)
					{
						continue;
					}
					Console.WriteLine("> " + line.Trim());
					Console.Write(phone.Send(line));
				}
			}
			return 0;
		}
	}
}
