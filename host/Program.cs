/*
 * Reads commands from standard input until input ends or the quit command, echoing each line
 * before printing the resulting screen.
 */
using System;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Session session = new Session(args, Environment.TickCount);
			Console.Write(session.Start());
			string line;
			while ((line = Console.ReadLine()) != null) {
				Console.WriteLine("> " + line);
				string screen = session.Execute(line);
				if (screen == null) break;
				Console.Write(screen);
			}
			return 0;
		}
	}
}
