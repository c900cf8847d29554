/*
 * Describes an import request as a command type plus an optional parameter, and carries its
 * outcome as a status code, return value and optional exception. The command's Result starts null
 * and is assigned later through its setter.
 */
using System;

namespace VaultFolderExportImport
{
	#region Classes

	internal class ImportCommandResult
	{
		/// <summary>
		/// The initial 1 is overwritten by every constructor, so it never survives construction.
		/// </summary>
		private int		_vsStatusCode	=	1;
		private object	_oReturnVal		=	null;
		private Exception	_ex			=	null;

		public ImportCommandResult(int nStatusCode)
		{
			_vsStatusCode = nStatusCode;
		}

		public ImportCommandResult(int nStatusCode, object oReturnVal)
		{
			_vsStatusCode = nStatusCode;
			_oReturnVal = oReturnVal;
		}

		public ImportCommandResult(int nStatusCode, object oReturnVal, Exception ex)
		{
			_vsStatusCode = nStatusCode;
			_oReturnVal = oReturnVal;
			_ex = ex;
		}
		public int StatusCode
		{
			get { return _vsStatusCode; }
		}

		public object ReturnVal
		{
			get { return _oReturnVal; }
		}

		/// <summary>
		/// Unlike the status code and return value, the exception can be replaced after
		/// construction.
		/// </summary>
		public Exception Ex
		{
			get { return _ex; }
			set { _ex = value; }
		}
	}
	internal class ImportCommand
	{
		public ImportCommand(ImportFolderCommandType cmdType, object cmdParam)
		{
			_cmdType = cmdType;
			_cmdParam = cmdParam;
		}

		/// <summary>
		/// Leaves Param null.
		/// </summary>
		public ImportCommand(ImportFolderCommandType cmdType)
		{
			_cmdType = cmdType;
		}

		public ImportFolderCommandType Type
		{
			get { return _cmdType; }
		}

		public object Param
		{
			get { return _cmdParam; }
		}

		public ImportCommandResult Result
		{
			get { return _cmdResult; }
			set { _cmdResult = value; }
		}

		private ImportFolderCommandType _cmdType;
		private object _cmdParam;
		private ImportCommandResult _cmdResult;

	}

	#endregion Classes
}
