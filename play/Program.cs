using System;

namespace Play {

	/// <summary> The start: plays the game in the console (see README for the options). </summary>
	public static class Program {

		public static int Main (string[] args) {
			Session session;
			try {
				session = Session.Parse (args);
			} catch (Exception e) {
				Console.Error.WriteLine (e.Message);
				Console.Error.WriteLine ("usage: play [--controls runner|boy] [--level N] [--seconds S] [--save FILE] [--hold KEY:FROM-TO] [--tap KEY@T] [--click NAME@T]");
				return 2;
			}
			session.Run ();
			return 0;
		}
	}
}
