/*
 * Holds one cloaked-folder record: three ids, an optional 16-byte hash and a full path. Both the
 * constructor and the CloakHash setter copy the first 16 bytes of the given array into a buffer
 * the object owns, and null clears it.
 */
using System;

namespace VaultLib
{
   /// <summary>
   /// <para>类</para>
   /// <para>英文名称：VaultCloakedFolder</para>
   /// <para>中文名称：已隐藏目录</para>
   /// </summary>
   public class VaultCloakedFolder
   {
      protected int _nRepID;
      protected int _nUserID;
      protected long _nObjID;
      /// <summary>
      /// Either null or a 16-byte array owned by this object.
      /// </summary>
      protected byte[] _bufCloakHash;
      protected string _strFullPath;
      /// <summary>
      /// Leaves ids at zero and the hash and path null.
      /// </summary>
      public VaultCloakedFolder()
      {
      }
      public VaultCloakedFolder( int nRepID, int nUserID, long nObjID, byte[] bufCloakHash, string strFullPath )
      {
         _nRepID = nRepID;
         _nUserID = nUserID;
         _nObjID = nObjID;
         if( bufCloakHash != null )
         {
            // On a new object the buffer is still null here, so a fresh array is always allocated.
            if( _bufCloakHash == null )
            {
               _bufCloakHash = new byte[16];
            }
            // Only 16 bytes are copied: a shorter source makes Array.Copy throw ArgumentException,
            // and extra bytes are ignored.
            Array.Copy( bufCloakHash, _bufCloakHash, 16 );
         }
         else
         {
            _bufCloakHash = null;
         }
         _strFullPath = strFullPath;
      }
      public int RepID
      {
         get
         {
            return _nRepID;
         }
         set
         {
            _nRepID = value;
         }
      }
      /// <summary>
      /// <para>属性</para>
      /// <para>英文名称：UserID</para>
      /// <para>中文名称：用户编号</para>
      /// </summary>
      public int UserID
      {
         get
         {
            return _nUserID;
         }
         set
         {
            _nUserID = value;
         }
      }
      /// <summary>
      /// <para>属性</para>
      /// <para>英文名称：ID</para>
      /// <para>中文名称：编号</para>
      /// <para>编号</para>
      /// </summary>
      public long ID
      {
         get
         {
            return _nObjID;
         }
         set
         {
            _nObjID = value;
         }
      }
      public byte[] CloakHash
      {
         get
         {
            // Returns the internal buffer itself, so writing into it changes this object's hash.
            return _bufCloakHash;
         }
         set
         {
            if( value != null )
            {
               if( _bufCloakHash == null )
               {
                  _bufCloakHash = new byte[16];
               }
               // An existing buffer is overwritten in place, so arrays obtained earlier from the
               // getter see the new bytes.
               Array.Copy( value, _bufCloakHash, 16 );
            }
            else
            {
               _bufCloakHash = null;
            }
         }
      }
      /// <summary>
      /// <para>属性</para>
      /// <para>英文名称：FullPath</para>
      /// <para>中文名称：完整路径</para>
      /// <para>完整路径</para>
      /// </summary>
      public string FullPath
      {
         get
         {
            return _strFullPath;
         }
         set
         {
            _strFullPath = value;
         }
      }
   }
}
