using System;
using System.Xml.Serialization;

namespace VaultLib
{
   /// <summary>
   /// An event the server sends to the plugins subscribed to its type (see VaultTriggerEventType).
   /// It travels over SOAP, so it has a public parameterless constructor and settable properties.
   /// </summary>
   [XmlInclude(typeof(VaultTriggerEventLogin))]
   [XmlInclude(typeof(VaultTriggerEventLogout))]
   [XmlInclude(typeof(VaultTriggerEventEndTx))]
   [XmlInclude(typeof(VaultTriggerEventBeginTx))]
   [XmlInclude(typeof(VaultTriggerEventCheckOutChange))]
   [XmlInclude(typeof(VaultTriggerEventAddWorkItem))]
   [XmlInclude(typeof(VaultTriggerEventModifyWorkItem))]
   [XmlInclude(typeof(VaultTriggerEventDeleteWorkItem))]
   [XmlInclude(typeof(VaultTriggerEventAddWorkItemComment))]
   [XmlInclude(typeof(VaultTriggerEventModifyWorkItemComment))]
   [XmlInclude(typeof(VaultTriggerEventDeleteWorkItemComment))]
   [XmlInclude(typeof(VaultTriggerEventAddWorkItemAttachment))]
   [XmlInclude(typeof(VaultTriggerEventModifyWorkItemAttachment))]
   [XmlInclude(typeof(VaultTriggerEventDeleteWorkItemAttachment))]
   public class VaultTriggerEvent : IDisposable
   {
      /// <summary>
      /// Where the action behind the event came from.
      /// </summary>
      public enum SourceType
      {
         Client = 0,
         Web = 1
      }

      protected ulong _nType;
      protected int _nUserID;
      protected string _strUserLogin;
      protected VaultDateTime _dtEventOccurred;
      private bool _bDisposed = false;

      public VaultTriggerEvent()
      {
         _dtEventOccurred = VaultDateTime.Now;
      }

      public VaultTriggerEvent(ulong nType, int nUserID, string strUserLogin)
      {
         _nType = nType;
         _nUserID = nUserID;
         _strUserLogin = strUserLogin;
         _dtEventOccurred = VaultDateTime.Now;
      }

      /// <summary>
      /// The event's VaultTriggerEventType value.
      /// </summary>
      public ulong Type
      {
         get { return _nType; }
         set { _nType = value; }
      }

      /// <summary>
      /// The user whose action raised the event.
      /// </summary>
      public int UserID
      {
         get { return _nUserID; }
         set { _nUserID = value; }
      }

      public string UserLogin
      {
         get { return _strUserLogin; }
         set { _strUserLogin = value; }
      }

      /// <summary>
      /// Server time at which the event was raised.
      /// </summary>
      public VaultDateTime EventOccurred
      {
         get { return _dtEventOccurred; }
         set { _dtEventOccurred = value; }
      }

      public override string ToString()
      {
         return string.Format("{0} (type {1}) by user {2}{3} at {4}", VaultTriggerEventType.GetTypeName(_nType), _nType, _nUserID,
                              string.IsNullOrEmpty(_strUserLogin) ? string.Empty : " (" + _strUserLogin + ")", _dtEventOccurred);
      }

      #region IDisposable Members

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Marks the event disposed. What it holds stays: the server's dispatcher disposes an event once it has handed it
      /// to its workers, which may still be sending it to the plugins.
      /// </summary>
      protected virtual void Dispose(bool bDisposing)
      {
         if (!_bDisposed)
         {
            _bDisposed = true;
         }
      }

      #endregion
   }
}
