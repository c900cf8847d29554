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

      /// <summary>
      /// A new value at DateTime.MinValue, local kind (the "never" value).
      /// </summary>
      public static VaultDateTime MinValue
      {
         get { return new VaultDateTime(DateTime.MinValue, LocalKind); }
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

      public int Hour
      {
         get { return _dt.Hour; }
      }

      public int Minute
      {
         get { return _dt.Minute; }
      }

      public int Second
      {
         get { return _dt.Second; }
      }

      /// <summary>
      /// The date part in the current culture's short date format.
      /// </summary>
      public string ToShortDateString()
      {
         return _dt.ToShortDateString();
      }

      /// <summary>
      /// The value as a UTC DateTime (how the databases store times).
      /// </summary>
      public DateTime ToUniversalDateTime()
      {
         return (_dt.Kind == DateTimeKind.Utc) ? _dt : _dt.ToUniversalTime();
      }

      /// <summary>
      /// Compares two values in time; values of different kinds are both taken to UTC first.
      /// </summary>
      public static bool operator <(VaultDateTime vdt1, VaultDateTime vdt2)
      {
         return vdt1.Subtract(vdt2).Ticks < 0;
      }

      public static bool operator >(VaultDateTime vdt1, VaultDateTime vdt2)
      {
         return vdt1.Subtract(vdt2).Ticks > 0;
      }

      /// <summary>
      /// Whether two values stand for the same moment (as the operators compare them); two nulls
      /// are equal, a null and a value are not.
      /// </summary>
      public static bool operator ==(VaultDateTime vdt1, VaultDateTime vdt2)
      {
         if (ReferenceEquals(vdt1, vdt2))
            return true;
         if (ReferenceEquals(vdt1, null) || ReferenceEquals(vdt2, null))
            return false;
         return Compare(vdt1, vdt2) == 0;
      }

      public static bool operator !=(VaultDateTime vdt1, VaultDateTime vdt2)
      {
         return !(vdt1 == vdt2);
      }

      public override bool Equals(object obj)
      {
         return this == (obj as VaultDateTime);
      }

      public override int GetHashCode()
      {
         return ToUniversalDateTime().Ticks.GetHashCode();
      }

      /// <summary>
      /// Orders two values in time (as the operators compare them): below 0 when vdt1 is earlier.
      /// </summary>
      public static int Compare(VaultDateTime vdt1, VaultDateTime vdt2)
      {
         return vdt1.Subtract(vdt2).Ticks.CompareTo(0L);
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

      /// <summary>
      /// The value in the given DateTime format (e.g. "d" for the short date).
      /// </summary>
      public string ToString(string strFormat)
      {
         return _dt.ToString(strFormat);
      }

      /// <summary>
      /// This value less ts, of the same kind.
      /// </summary>
      public VaultDateTime Subtract(TimeSpan ts)
      {
         return new VaultDateTime(_dt.Subtract(ts), _dt.Kind);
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

      /// <summary>The kind of a date that is universal time.</summary>
      public const DateTimeKind UtcKind = DateTimeKind.Utc;

      /// <summary>
      /// A universal-time date from a tick count (DateTime ticks, as stored); ToLocalTime gives
      /// the local date.
      /// </summary>
      public VaultDateTime(long nTicks)
      {
         _dt = new DateTime(nTicks, UtcKind);
      }

      /// <summary>The earliest date SQL Server's datetime holds (1 January 1753).</summary>
      public static VaultDateTime MinSQLValue
      {
         get { return new VaultDateTime(new DateTime(1753, 1, 1, 0, 0, 0), LocalKind); }
      }

      /// <summary>The latest date SQL Server's datetime holds (31 December 9999, 23:59:59.997).</summary>
      public static VaultDateTime MaxSQLValue
      {
         get { return new VaultDateTime(new DateTime(9999, 12, 31, 23, 59, 59, 997), LocalKind); }
      }

      /// <summary>Today, at midnight local time.</summary>
      public static VaultDateTime Today
      {
         get { return new VaultDateTime(DateTime.Today, LocalKind); }
      }

      /// <summary>The date's ticks.</summary>
      public long Ticks
      {
         get { return _dt.Ticks; }
      }

      /// <summary>
      /// A universal time read from the database, as the client's local time.
      /// </summary>
      public static VaultDateTime ConvertUtcToClientLocal(DateTime dtUtc)
      {
         return new VaultDateTime(DateTime.SpecifyKind(dtUtc, DateTimeKind.Utc).ToLocalTime(), LocalKind);
      }

      /// <summary>
      /// The date nDays days later (earlier for a negative count).
      /// </summary>
      public VaultDateTime AddDays(double nDays)
      {
         return new VaultDateTime(_dt.AddDays(nDays), _dt.Kind);
      }

      /// <summary>
      /// The date as local time.
      /// </summary>
      public VaultDateTime ToLocalTime()
      {
         return new VaultDateTime((_dt.Kind == DateTimeKind.Local) ? _dt : _dt.ToLocalTime(), LocalKind);
      }

      /// <summary>
      /// The date as universal time.
      /// </summary>
      public VaultDateTime ToUniversalTime()
      {
         return new VaultDateTime(ToUniversalDateTime(), UtcKind);
      }

      /// <summary>
      /// A date of the given kind, the kind given as its number (DateTimeKind: 0 unspecified,
      /// 1 UTC, 2 local).
      /// </summary>
      public VaultDateTime(DateTime dt, int nKind) : this(dt, (DateTimeKind)nKind)
      {
      }

      /// <summary>
      /// The current universal time.
      /// </summary>
      public static VaultDateTime UtcNow
      {
         get { return new VaultDateTime(DateTime.UtcNow, UtcKind); }
      }

      /// <summary>
      /// A copy of this date (dates are changeable, so a holder that keeps one takes a copy).
      /// </summary>
      public VaultDateTime Clone()
      {
         return new VaultDateTime(_dt, _dt.Kind);
      }

      /// <summary>
      /// A local date at midnight.
      /// </summary>
      public VaultDateTime(int nYear, int nMonth, int nDay) : this(nYear, nMonth, nDay, 0, 0, 0)
      {
      }

      /// <summary>
      /// The date part (time of day 00:00), as a DateTime of the same kind.
      /// </summary>
      public DateTime Date
      {
         get { return _dt.Date; }
      }
   
      /// <summary>The time of day in the short form of the current culture.</summary>
      public string ToShortTimeString()
      {
         return _dt.ToShortTimeString();
      }
}
}
