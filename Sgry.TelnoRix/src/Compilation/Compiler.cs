using System;
using System.Collections.Generic;

namespace Sgry.TelnoRix.Compilation
{
	/// <summary>
	/// A compiler that runs in a working folder and parses its output into results.
	/// </summary>
	public abstract class Compiler
	{
		#region Fields
		protected string _Argument;
		protected string _WorkDirPath;
		protected string _Log = String.Empty;
		protected int _ExitCode;
		protected List<ResultItem> _Results = new List<ResultItem>();
		#endregion

		/// <param name="argument">The arguments given to the compiler.</param>
		/// <param name="workDirPath">The folder where the compiler runs.</param>
		protected Compiler( string argument, string workDirPath )
		{
			_Argument = argument;
			_WorkDirPath = workDirPath;
		}

		#region Properties
		/// <summary>
		/// Gets the file name of the compiler's executable.
		/// </summary>
		public abstract string ExecutableName { get; }

		/// <summary>
		/// Gets whether the last compile succeeded.
		/// </summary>
		public abstract bool Succeeded { get; }

		/// <summary>
		/// Gets whether the last compile failed with errors that could be parsed.
		/// </summary>
		public abstract bool Failed { get; }

		/// <summary>
		/// Gets the results parsed from the last compile's output.
		/// </summary>
		public List<ResultItem> Results
		{
			get{ return _Results; }
		}

		/// <summary>
		/// Gets the raw output of the last compile.
		/// </summary>
		public string Log
		{
			get{ return _Log; }
		}

		/// <summary>
		/// Gets the folder that the results' file paths are relative to.
		/// </summary>
		public string ProjectDirPath
		{
			get{ return _WorkDirPath; }
		}
		#endregion

		/// <summary>
		/// Runs the compiler and parses its output.
		/// </summary>
		public abstract void Compile();
	}
}
