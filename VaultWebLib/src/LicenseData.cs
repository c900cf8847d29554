/*
 * Builds one display row for each serial number the server returns, passing each serial to
 * vs.slic.d. The returned fields are turned into a formatted serial, a count, a type label, expiry
 * text and an info message. Serials for which that call fails or returns null still get a row,
 * marked "Void" or "Bad". If the serial list cannot be fetched, an empty list is returned without
 * logging. Any other exception is logged and also yields an empty list.
 */
using System;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultLib;
using System.Collections;

namespace VaultWebLib {

    public class LicenseData {

        private string              _serial;
        private int                 _count;
        private string              _type;
        private string              _expires;
        private string              _info;

        public string               Serial { get { return _serial; } }
        public int                  Count { get { return _count; } }
        public string               Type { get { return _type; } }
        public string               Expires { get { return _expires; } }
        public string               Info { get { return _info; } }

        private                     LicenseData(string serial, int count, string type, string expires, string info) { _serial = serial; _count = count; _type = type; _expires = expires; _info = info; }

        public static object        Select() {
            try {
                VaultStringColl s; if (VaultAdminServiceAPI.GetSerialNums(out s) != (int)VaultLib.Errors.NONE)return new ArrayList();

                ArrayList ret = new ArrayList();
                foreach (string sd in s)
                {
                    vs.ssd lic = null; int wilerror = 0;
                    // An exception from the call is handled like a null result. Either way the
                    // wilerror value set by ref picks the label below: -2 gives "Void", anything
                    // else gives "Bad".
                    try { lic = vs.slic.d(sd, ref wilerror); }
                    catch { lic = null; }

                    LicenseData dataItem = null; // do not leave this as null

                    if (lic == null)
                    {
                        if (wilerror == -2) dataItem = new LicenseData(sd, 0, "", "", "Void");
                        else dataItem = new LicenseData(sd, 0, "", "", "Bad");
                    }
                    else
                    {
                        // The serial is trimmed and upper-cased. Only a 25-character serial is
                        // grouped into five blocks of five, so "ABCDEFGHIJKLMNOPQRSTUVWXY" becomes
                        // "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY". Other lengths, and the raw serials on
                        // Void or Bad rows, are left as they are.
                        string serial = sd.Trim().ToUpper();
                        if (serial.Length == 25) serial = serial.Substring(0, 5) + "-" + serial.Substring(5, 5) + "-" + serial.Substring(10, 5) + "-" + serial.Substring(15, 5) + "-" + serial.Substring(20, 5);

                        int count = 0;
                        string type = ""; string expires = ""; string info = "";
                        count = lic.n;
                        // The value of lic.t selects the branch. In this branch type stays "". If
                        // both the wrong-type message and the upgrade message apply, the later
                        // assignment wins and info ends as "Error:  Upgrade required".
                        if (lic.t == 0) {
                            if (Brander.IsVaultPro()) info = string.Format("Error:  Wrong serial type ({0})", Brander.GetProductName(Brander.Mode.VAULTSTD));
                            // When lic.e is nonzero, it is counted in days from the fixed base
                            // date. A value of 366 lands exactly one year later, because the base
                            // year is a leap year. The date is shown in the current culture's
                            // short format.
                            if (lic.e == 0) { expires = "Permanent"; if (lic.v < 7) info = "Error:  Upgrade required"; } 
                            else { VaultDateTime ed = new VaultDateTime(2004, 1, 1).AddDays(lic.e); expires = ed.Date.ToShortDateString(); }
                        } else if (lic.t == 1) {
                            info = "Error:  Wrong serial type (Vault Gold)";
                        } else if (lic.t == 2) {
                            info = "Error:  Wrong serial type (Dragnet)";
                        } else if (lic.t == 3) {
                            info = "Error:  Wrong serial type (Dragnet Gold)";
                        } else if (lic.t == 4) {
                            // In this branch and the next, when Brander.IsVaultStd() is true only
                            // info is set, so type and expires stay blank.
                            if (Brander.IsVaultStd()) { info = string.Format("Error:  Wrong serial type ({0})", Brander.GetProductName(Brander.Mode.VAULTPRO)); } else {
                                type = "Full";
                                if (lic.e == 0) { expires = "Permanent"; if (lic.v < 7) info = "Error:  Upgrade required"; } else { VaultDateTime ed = new VaultDateTime(2004, 1, 1).AddDays(lic.e); expires = ed.Date.ToShortDateString(); }
                            }
                        } else if (lic.t == 5) {
                            if (Brander.IsVaultStd()) { info = string.Format("Error:  Wrong serial type ({0} web-only)", Brander.GetProductName(Brander.Mode.VAULTPRO)); } else {
                                type = "Web-Only";
                                if (lic.e == 0) { expires = "Permanent"; if (lic.v < 7) info = "Error:  Upgrade required"; } else { VaultDateTime ed = new VaultDateTime(2004, 1, 1).AddDays(lic.e); expires = ed.Date.ToShortDateString(); }
                            }
                        } else info = "Error:  Unknown serial type";

                        dataItem = new LicenseData(serial, count, type, expires, info);
                    }
                    // Each serial adds exactly one row, so the result has as many rows as the
                    // server returned serials.
                    ret.Add(dataItem);
                }
                return ret;
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); return new ArrayList(); }
        }
    }

}
