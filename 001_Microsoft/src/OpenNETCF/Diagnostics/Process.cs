/*
 * Launches an executable by path through CFUtilities.CreateProcess with an empty command line.
 */
using System;

namespace OpenNETCF.Diagnostics
{

	public class Process : IDisposable
	{

		static public Process Start(string path)
		{
			Microsoft.Research.GaltaLix.Aura.CFUtilities.CreateProcess(path, "");
			return null;
		}

		public void Kill()
		{}

		public void Dispose()
		{}

	}

}
