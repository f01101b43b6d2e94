/*
 * Loads the C runtime DLL and then the spatial DLL through kernel32's LoadLibrary, from
 * SqlServerTypes\x64 or x86 as the process's pointer size picks. A file that is absent is skipped
 * silently, and a file that fails to load throws.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace Garrolor.CH.GeosProServicesApi.Persistence.SqlServerTypes
{
	/// <summary>
	/// Loads SQL Server's native spatial library (SqlServerTypes\x64 or x86 below the application's folder) where the machine has one.
	/// </summary>
	public static class Utilities
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern IntPtr LoadLibrary(string libname);

		public static void LoadNativeAssemblies(string rootApplicationPath)
		{
			// IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, and a null root falls
			// back to the application's base folder.
			var nativeBinaryPath = Path.Combine(rootApplicationPath ?? AppDomain.CurrentDomain.BaseDirectory, "SqlServerTypes", IntPtr.Size > 4 ? "x64" : "x86");
			LoadNativeAssembly(nativeBinaryPath, "msvcr120.dll");
			LoadNativeAssembly(nativeBinaryPath, "SqlServerSpatial140.dll");
		}

		private static void LoadNativeAssembly(string nativeBinaryPath, string assemblyName)
		{
			var path = Path.Combine(nativeBinaryPath, assemblyName);
			if (!File.Exists(path))
			{
				return;
			}

			if (LoadLibrary(path) == IntPtr.Zero)
			{
				// GetLastWin32Error holds the loader's error code here because the import declares
				// SetLastError = true.
				throw new Win32Exception(Marshal.GetLastWin32Error(), $"Error loading {assemblyName} (path: {path}).");
			}
		}
	}
}
