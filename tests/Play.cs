using System.Collections.Generic;
using Play;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Tests {

	/// <summary> Starts the game as play/ does, with the start's options, and keeps what it prints. </summary>
	static class Game {

		public static Session Start (params string[] args) {
			Session session = Session.Parse (args);
			List<string> lines = new List<string> ();
			// Set before Start so lines printed while starting are kept.
			session.print = lines.Add;
			Output [session] = lines;
			session.Start ();
			return session;
		}

		/// <summary>
		/// Static and shared by every test, keyed by session. It is never cleared, so tests must
		/// not run in parallel.
		/// </summary>
		public static readonly Dictionary<Session, List<string>> Output = new Dictionary<Session, List<string>> ();

		public static bool Printed (this Session session, string text) {
			foreach (string line in Output [session])
				if (line.Contains (text))
					return true;
			return false;
		}
	}
}
