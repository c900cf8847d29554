/*
 * Gives each test a uniquely named scratch folder under the system temp path and deletes it, with
 * everything in it, on Dispose.
 */
using System;
using System.IO;

namespace VaultClientOperationsLib.Tests
{
	/// <summary>A folder under the system temp folder, removed with everything in it.</summary>
	sealed class TempDir : IDisposable
	{
		public readonly string Path = System.IO.Path.Combine( System.IO.Path.GetTempPath(), "vcol-" + Guid.NewGuid().ToString( "N" ) );

		public TempDir()
		{
			Directory.CreateDirectory( Path );
		}

		public string Sub( string strName )
		{
			string s = System.IO.Path.Combine( Path, strName );
			Directory.CreateDirectory( s );
			return s;
		}

		public void Dispose()
		{
			// Attributes are reset first because Directory.Delete fails on read-only files.
			foreach ( string f in Directory.GetFiles( Path, "*", SearchOption.AllDirectories ) )
			{
				File.SetAttributes( f, FileAttributes.Normal );
			}
			Directory.Delete( Path, true );
		}
	}
}
