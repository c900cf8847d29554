using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace VaultLib
{
   /// <summary>
   /// A date and time together with its kind (local or UTC). Stored objects keep it in binary
   /// form, and over SOAP it travels as the round-trip (ISO 8601) text of the value.
   /// </summary>
   [Serializable]
   public class VaultDateTime : IXmlSerializable
   {
      /// <summary>
      /// Kind of a value in the server's local time.
      /// </summary>
      public const DateTimeKind LocalKind = DateTimeKind.Local;

      private DateTime _dt;

      /// <summary>
      /// DateTime.MinValue; used by the XML serializer before it reads the value.
      /// </summary>
      public VaultDateTime()
      {
         _dt = DateTime.MinValue;
      }

      /// <summary>
      /// The clock value of dt, marked as being of kind kind (no conversion is made).
      /// </summary>
      public VaultDateTime(DateTime dt, DateTimeKind kind)
      {
         _dt = DateTime.SpecifyKind(dt, kind);
      }

      /// <summary>
      /// A local date and time.
      /// </summary>
      public VaultDateTime(int nYear, int nMonth, int nDay, int nHour, int nMinute, int nSecond)
      {
         _dt = new DateTime(nYear, nMonth, nDay, nHour, nMinute, nSecond, LocalKind);
      }

      /// <summary>
      /// The current local time.
      /// </summary>
      public static VaultDateTime Now
      {
         get { return new VaultDateTime(DateTime.Now, LocalKind); }
      }

      public int Year
      {
         get { return _dt.Year; }
      }

      public int Month
      {
         get { return _dt.Month; }
      }

      public int Day
      {
         get { return _dt.Day; }
      }

      public int DayOfYear
      {
         get { return _dt.DayOfYear; }
      }

      public DayOfWeek DayOfWeek
      {
         get { return _dt.DayOfWeek; }
      }

      /// <summary>
      /// The wrapped value, with its kind.
      /// </summary>
      public DateTime GetDateTime()
      {
         return _dt;
      }

      /// <summary>
      /// Time from vdt to this value. Values of different kinds are both taken to UTC first.
      /// </summary>
      public TimeSpan Subtract(VaultDateTime vdt)
      {
         if (_dt.Kind == vdt._dt.Kind)
         {
            return _dt.Subtract(vdt._dt);
         }
         return _dt.ToUniversalTime().Subtract(vdt._dt.ToUniversalTime());
      }

      /// <summary>
      /// The value in the current culture's general format.
      /// </summary>
      public override string ToString()
      {
         return _dt.ToString();
      }

      #region IXmlSerializable Members

      public XmlSchema GetSchema()
      {
         return null;
      }

      public void ReadXml(XmlReader reader)
      {
         string strValue = reader.ReadElementContentAsString();
         _dt = (strValue.Length > 0) ? XmlConvert.ToDateTime(strValue, XmlDateTimeSerializationMode.RoundtripKind) : DateTime.MinValue;
      }

      public void WriteXml(XmlWriter writer)
      {
         writer.WriteString(XmlConvert.ToString(_dt, XmlDateTimeSerializationMode.RoundtripKind));
      }

      #endregion
   }
}
