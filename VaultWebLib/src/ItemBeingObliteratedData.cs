/*
 * Wraps one full path for display, and Select reads from the web session the list stored under
 * "oblitlist" followed by the request's repid parameter. When nothing is stored under that key, or
 * any step throws, Select logs the exception where one occurred and returns a new empty ArrayList.
 */
using System;
using System.Web;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultLib;
using System.Collections;

namespace VaultWebLib {

    public class ItemBeingObliteratedData {
        
        private string _fullPath;

        public string               FullPath { get { return _fullPath; } }

        public                      ItemBeingObliteratedData(string fullPath) { _fullPath              = fullPath; }

        public static object                    Select() {
            try { object itemList = HttpContext.Current.Session["oblitlist" + HttpContext.Current.Request.Params["repid"]]; return itemList == null ? new ArrayList() : itemList; }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); return new ArrayList(); }
        }
    }

}
