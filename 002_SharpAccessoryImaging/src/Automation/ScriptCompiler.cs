using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.CSharp;

namespace SharpAccessory.Imaging.Automation
{
	/// <summary>
	/// Compiles C# image analysis scripts at run time and creates their processes.
	/// </summary>
	public sealed class ScriptCompiler
	{
		#region Constants

		/// <summary>
		/// Resource keys for Internals.Strings. CompileError is formatted with the script path and
		/// the collected compiler messages, NoProcess with the path only.
		/// </summary>
		private const string CompileError = "ScriptCompiler.CompileError";
		private const string NoProcess = "ScriptCompiler.NoProcess";

		#endregion


		#region Fields

		/// <summary>
		/// The library paths whose assemblies are resolved at run time.
		/// </summary>
		private static readonly HashSet<string> redirectedPaths = new HashSet<string>();

		/// <summary>
		/// Value for <see cref="LibPath" />.
		/// </summary>
		private string libPath;

		#endregion


		#region Properties

		/// <summary>
		/// Gets and sets the folder whose assemblies the scripts may use.
		/// </summary>
		public string LibPath
		{
			get { return libPath; }
			set { libPath = value; }
		}

		#endregion


		#region (De)Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptCompiler"/> class without a library path.
		/// </summary>
		public ScriptCompiler()
		{
			// An empty path means no library folder is referenced or redirected.
			libPath = "";
		}

		#endregion


		#region Methods

		/// <summary>
		/// Compiles a script file and creates the process that it defines: its public, non-abstract
		/// class that implements <see cref="IImageAnalysisProcess"/>, with its parameterless constructor.
		/// The script may use the framework's System, System.Core, System.Drawing and System.Xml
		/// assemblies, SharpAccessory, SharpAccessory.Imaging and the assemblies in <see cref="LibPath"/>.
		/// </summary>
		///
		/// <param name="source">The path of the script file.</param>
		/// <returns>The process.</returns>
		///
		/// <exception cref="InvalidOperationException">
		/// The script does not compile, or holds no process.
		/// </exception>
		public IImageAnalysisProcess CreateProcess(string source)
		{
			Accessory.EnsureNotNull("source", source);

			CompilerParameters parameters = new CompilerParameters();
			parameters.GenerateInMemory = true;
			// The two Location entries reference the assemblies that hold Accessory and
			// ScriptCompiler, so scripts can use their types.
			parameters.ReferencedAssemblies.AddRange(new string[]
			{
				"System.dll", "System.Core.dll", "System.Drawing.dll", "System.Xml.dll",
				typeof(Accessory).Assembly.Location, typeof(ScriptCompiler).Assembly.Location
			});
			if (!string.IsNullOrEmpty(libPath))
			{
				// Every .dll in the folder becomes a reference. GetFiles throws if the folder does
				// not exist.
				parameters.ReferencedAssemblies.AddRange(Directory.GetFiles(libPath, "*.dll"));
				// The set is static and shared by all instances, so the lock stops concurrent
				// calls from redirecting one folder twice. The full path makes relative and
				// absolute forms of a folder count once.
				lock (redirectedPaths)
				{
					if (redirectedPaths.Add(Path.GetFullPath(libPath))) Accessory.RedirectAssemblyBinding(Path.GetFullPath(libPath));
				}
			}

			CompilerResults results;
			using (CSharpCodeProvider provider = new CSharpCodeProvider())
				results = provider.CompileAssemblyFromFile(parameters, source);

			if (results.Errors.HasErrors)
			{
				StringBuilder errors = new StringBuilder();
				// The results list warnings as well, so every entry is added, each on its own
				// line.
				foreach (CompilerError error in results.Errors)
					errors.AppendLine().Append(error.ToString());
				throw new InvalidOperationException(Internals.Strings[CompileError, source, errors]);
			}

			// The first qualifying type in GetTypes order wins. CreateInstance throws if that type
			// lacks a public parameterless constructor.
			foreach (Type type in results.CompiledAssembly.GetTypes())
			{
				if (type.IsPublic && !type.IsAbstract && typeof(IImageAnalysisProcess).IsAssignableFrom(type))
					return (IImageAnalysisProcess)Activator.CreateInstance(type);
			}
			throw new InvalidOperationException(Internals.Strings[NoProcess, source]);
		}

		#endregion
	}
}
