/*
 * When changes are not to be saved, copies the settings and data database files into a new
 * temporary directory and builds the InfrastructureConfig against those copies, so the originals
 * are left untouched. Each copy is kept open by a read-only stream that shares read and write but
 * not delete, which on Windows stops the copy being deleted while the holder lives. Dispose closes
 * both streams and then disposes the temporary directory.
 */
using System;
using System.IO;
using Enterprise.AI.Interfaces;
using Enterprise.Common;
using Enterprise.Common.Utilities;

namespace Enterprise.Containers
{
	public sealed class InfrastructureConfigHolder : IDisposable
	{
		private readonly FileStream _settingsKvdbDeletionProtector;
		private readonly FileStream _storageKvdbDeletionProtector;
		private readonly TemporaryDirectory _tempDirectory;
		
		public InfrastructureConfigHolder( string appCoreDllFolder, string settingsDbFilePath, string dataDbFilePath, string[ ] esmFiles, bool saveChanges )
		{
			_tempDirectory = new TemporaryDirectory( Path.GetTempPath( ) );

			try
			{
				if( settingsDbFilePath.IsNotBlank( ) && saveChanges == false )
				{
					_settingsKvdbDeletionProtector = CopyAndProtectFromDeletion( settingsDbFilePath );
					settingsDbFilePath = _settingsKvdbDeletionProtector.Name;
				}

				if( dataDbFilePath.IsNotBlank( ) && saveChanges == false )
				{
					_storageKvdbDeletionProtector = CopyAndProtectFromDeletion( dataDbFilePath );
					dataDbFilePath = _storageKvdbDeletionProtector.Name;
				}
				InfrastructureConfig = new InfrastructureConfig( appCoreDllFolder, settingsDbFilePath, dataDbFilePath, saveChanges, saveChanges, esmFiles );
			}
			catch
			{
				// Dispose is never reached when a constructor throws, so streams opened so far and
				// the temporary directory are released here.
				FreeHeldConfig( );
				throw;
			}
		}

		public InfrastructureConfig InfrastructureConfig
		{
			get;
		}

		public void Dispose( )
		{
			FreeHeldConfig( );
		}

		private void FreeHeldConfig( )
		{
			_settingsKvdbDeletionProtector?.Dispose( );
			_storageKvdbDeletionProtector?.Dispose( );
			// Streams close first so the copies are no longer held open when the directory is
			// disposed.
			_tempDirectory.Dispose( );
		}

		private FileStream CopyAndProtectFromDeletion( string sourceFile )
		{
			// A fresh GUID name keeps the settings and data copies from colliding in the shared
			// directory.
			var fileName = Path.Combine( _tempDirectory.Path, Guid.NewGuid( ).ToString( ) );
			File.Copy( sourceFile, fileName );
			return File.Open( fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite );
		}
	}
}
