namespace VaultLib
{
   /// <summary>
   /// Status codes of the administration service's calls (returned as int).
   /// </summary>
   public enum ServerResponseStatus
   {
      /// <summary>The call succeeded.</summary>
      RES_SUCCESS = 0,
      /// <summary>The call threw on the server.</summary>
      RES_ERROR_SERVEREXCEPTION = 1650,
      /// <summary>A SQL command threw.</summary>
      RES_ERROR_SQLEXCEPTION = 1651,
      /// <summary>No database connection was given.</summary>
      RES_ERROR_DBCONNECTNULL = 1652,
      /// <summary>Opening the database connection failed.</summary>
      RES_ERROR_DBCONNFAILED = 1653,
      /// <summary>The database connection settings are unusable.</summary>
      RES_ERROR_DBCONNBADDATA = 1654,
      /// <summary>A database query failed.</summary>
      RES_ERROR_DBSELECT = 1655,
      /// <summary>A database transaction failed.</summary>
      RES_ERROR_DBTRANSACTIONFAILED = 1656,
      /// <summary>The entry already exists.</summary>
      RES_ERROR_DUPLICATEENTRY = 1657,
      /// <summary>Encrypting a value failed.</summary>
      RES_ERROR_GENERICENCRYPTFAILED = 1658,
      /// <summary>The group cannot be changed.</summary>
      RES_ERROR_IMMUTABLEGROUP = 1659,
      /// <summary>The input failed validation.</summary>
      RES_ERROR_INPUTDATAVALIDATIONFAILED = 1660,
      /// <summary>A required argument is null.</summary>
      RES_ERROR_INVALIDARGUMENT_NULL = 1661,
      /// <summary>The input is not valid.</summary>
      RES_ERROR_INVALIDINPUT = 1662,
      /// <summary>A value is too long.</summary>
      RES_ERROR_INVALIDLENGTH = 1663,
      /// <summary>The user's account type does not allow the call.</summary>
      RES_ERROR_INVALIDUSERACCOUNTTYPE = 1664
   }
}
