/*
 * Wraps a Visual Studio hierarchy, either the solution or a project, behind an abstract base.
 * Subclasses supply the hierarchy, file path, control state and binding save. A nested retriever
 * reads hierarchy and solution properties as typed values. It turns failed HRESULTs, thrown COM
 * exceptions and bad casts into failure codes, and logs the failures. Static helpers enumerate
 * loaded projects, map a disk path to a hierarchy node (file match first, then folder) and walk
 * from a node up to its parent across project and solution boundaries. Icon helpers turn hierarchy
 * icon properties into a WinForms ImageList of 16x16 images.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using EnvDTE;


namespace ValroNia.VaultVsipClient
{
    /// <summary>
    /// Abstract base for a solution or project wrapper. The constructor creates the retriever, and
    /// every property read goes through the abstract Hierarchy that each subclass supplies.
    /// </summary>
    internal abstract class SolutionOrProject
    {
        /// <summary>
        /// Type GUID that GetSolutionFoldersEnum passes with EPF_MATCHTYPE so the enumeration
        /// yields only solution-folder hierarchies.
        /// </summary>
        protected static readonly Guid SOLUTIONFOLDER_PROJECTGUID = new Guid("2150E333-8FDC-42a3-9474-1A3956D46DE8");
        protected static readonly string SOLUTIONFOLDER_PROJECTNAME = "Solution Folder";

        // Unless this is C++ or C# we can't really rely on the type name.  Instead look at the type GUID, which should be stored as a project property, PropGuidTypeGuid = -2033;
        // http://msdn.microsoft.com/en-us/library/bb166261.aspx
        protected static readonly Guid WEBSITE_PROJECTGUID = new Guid("E24C65DC-7377-472b-9ABA-BC803B73C61A");

        // The Setup project is another type of project that can crash VS if
        // VS code tries to access properties that cause casting issues but 
        // we're able to retrieve the info because we're using UnsafePropertyIndex
        protected static readonly Guid SETUP_PROJECTGUID = new Guid("54435603-dbb4-11d2-8724-00a0c9a8b90c");
        protected static readonly string SETUP_PROJECTNAME = "Setup";

        protected static readonly Guid SHAREDMSBUILDFILES_PROJECTGUID = new Guid("22912BB2-3FF9-4D55-B4DB-D210B6035D4C");

        protected static readonly string SHAREDMSBUILDFILES_PROJECTNAME = "[Shared MSBuild Project Files]";


        public readonly static Guid CSHARP_PROJECTGUID_SDKPROJECT    = new Guid("9A19103F-16F7-4668-BE54-9A1E7A4F7556");
        public readonly static Guid VBPROJ_PROJECTGUID_SDKPROJECT    = new Guid("778DAE3C-4631-46EA-AA77-85C1314464D9");
        public readonly static Guid FSHARP_PROJECTGUID_SDKPROJECT    = new Guid("6EC3EE1D-3C4E-46DD-8F32-0CC8E7565705");

        /// <summary>
        /// Created once in the base constructor with a back reference to this object and never
        /// replaced.
        /// </summary>
        protected PropertyRetriever _property;
        /// <summary>
        /// Holds the file path for subclasses; InvalidateFilePath resets it to null.
        /// </summary>
        protected string _filePath;

        /// <summary>
        /// Turns raw property reads into typed out values. Each public Get returns the HRESULT and
        /// first sets its out value to a default (false, "", string.Empty, 0, null). A failed cast
        /// changes S_OK to E_FAIL but returns any other code unchanged. For example, S_FALSE with a
        /// wrong type still returns S_FALSE.
        /// </summary>
        protected class PropertyRetriever
        {
            /// <summary>
            /// Property ID whose failures are never logged by the two hierarchy readers; failures
            /// of every other ID are logged.
            /// </summary>
            private const int VSIP_PROPID_COOKIE = -2081;

            /// <summary>
            /// The owner's Hierarchy is read again on every call instead of being stored here, so
            /// the retriever follows whatever the subclass currently returns.
            /// </summary>
            private SolutionOrProject _sop;

            public PropertyRetriever(SolutionOrProject sop)
            {
                _sop = sop;
            }

            /// <summary>
            /// Reads one raw hierarchy property for a node. If Hierarchy is null, it returns E_FAIL
            /// with a null output. If the Hierarchy getter or GetProperty throws, the assignment to
            /// hr never completes, so the result stays E_FAIL. Failures are logged only when the
            /// "VSIP IDE" log class is enabled.
            /// </summary>
            private int GetHierarchyProperty(
                UInt32   node,
                int      propid,
                bool doNotLogNotImplementedException,
                out object propertyObj)
            {
                int hr = VSConstants.E_FAIL;
                Exception exception = null;
                propertyObj = null;
                try
                {
                    IVsHierarchy hierarchy = _sop.Hierarchy;
                    if(hierarchy != null)
                    {
                        hr = hierarchy.GetProperty(node, propid, out propertyObj);
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    // Guard so that a caught exception is never reported as success.
                    if(hr == VSConstants.S_OK)
                        hr = VSConstants.E_FAIL;
                }
                // The enabled check comes first, so no stack trace or message is built when the
                // log class is off. Successes and the cookie ID are never logged.
                if(Logger.Log.IsClassEnabled("VSIP IDE") && ErrorHandler.Failed(hr) && propid != VSIP_PROPID_COOKIE)
                {
                    // For a plain failing HRESULT with no thrown exception, build an exception
                    // from it so the log entry carries a message and type.
                    if(exception == null)
                        exception = Marshal.GetExceptionForHR(hr);

                    // With the flag set, a failure that maps to NotImplementedException, such as
                    // E_NOTIMPL, is not logged. Name uses this because some hierarchies don't
                    // implement it.
                    if(!(doNotLogNotImplementedException && exception!=null && exception is NotImplementedException))
                    {
                        // Falls back to the numeric ID when propid is not defined in any of the
                        // four property enums.
                        string propEnumName = GetPropEnumName(propid);
                        if(propEnumName == null)
                        {
                            propEnumName = propid.ToString();
                        }

                        string exMsg = string.Empty;
                        if(!string.IsNullOrEmpty(exception.Message))
                            exMsg = String.Format(" [Exception: {0}]", exception.Message);

                        string info = null;
                        // The Name and TypeName messages contain only the property name, stack
                        // trace and exception text. Only the last branch calls the owner's
                        // ToString.
                        if(propid == ( int)__VSHPROPID.VSHPROPID_Name)
                        {
                            info = String.Format("Failure to retrieve Project Name property for {1}{3}{0}{2}{0}\t",
                            Environment.NewLine, propEnumName,	new System.Diagnostics.StackTrace(true), exMsg);
                        }
                        else if(propid == (int)__VSHPROPID.VSHPROPID_TypeName)
                        {
                            info = String.Format("Failure to retrieve Project TypeName property {1}{3}{0}{2}{0}\t",
                            Environment.NewLine, propEnumName, new System.Diagnostics.StackTrace(true), exMsg);
                        }
                        else
                        {
                            string sopName = String.Empty;
                            // ToString is guarded so that a throwing override still lets the entry
                            // be written, with an empty owner name.
                            try { sopName = _sop.ToString(); } catch(Exception){}
                            info = String.Format("Failure to retrieve property {1} for {2}{4}{0}{3}{0}\t",
                            Environment.NewLine, propEnumName, sopName, new System.Diagnostics.StackTrace(true), exMsg);
                        }
                        // Logger failures are swallowed, so a property read never throws because
                        // of logging.
                        try{ Logger.Log.WriteLine("VSIP IDE", info, exception); }
                        catch(Exception){}
                    }
                }
                return hr;
            }

            /// <summary>
            /// Variant that logs not-implemented failures too.
            /// </summary>
            private int GetHierarchyProperty(
                 UInt32 node,
                 int    propid,
                 out object propertyObj)
            {
                return GetHierarchyProperty(node, propid, false, out propertyObj);
            }

            /// <summary>
            /// Guid counterpart of GetHierarchyProperty: the output is Guid.Empty on any failure.
            /// Unlike the object reader, it logs failures without checking whether the log class is
            /// enabled.
            /// </summary>
            private int GetHierarchyGuidProperty(
                UInt32  node,
                int     propid,
                out Guid g)
            {
                int hr = VSConstants.E_FAIL;
                Exception exception = null;
                g = Guid.Empty;
                try
                {
                    IVsHierarchy hierarchy = _sop.Hierarchy;
                    if (hierarchy != null)
                    {
                        hr = _sop.Hierarchy.GetGuidProperty(node, propid, out g);
                    }
                }
                catch (Exception ex)
                {
                    g = Guid.Empty;
                    exception = ex;
                    if (hr == VSConstants.S_OK)
                        hr = VSConstants.E_FAIL;
                }

                // Only failed reads of IDs other than the cookie are logged here.
                if (ErrorHandler.Failed(hr) && propid!=VSIP_PROPID_COOKIE)
                {
                    if(exception==null)
                        exception = Marshal.GetExceptionForHR(hr);
                    string enumname = GetPropEnumName(propid);
                    // Entries for properties other than Name and TypeName include the owner. If
                    // writing that entry throws, a shorter entry without the owner is written
                    // instead.
                    if (propid != (int)__VSHPROPID.VSHPROPID_Name && propid != (int)__VSHPROPID.VSHPROPID_TypeName)
                    {
                        try{ Logger.Log.WriteLine("VSIP IDE", "Failure to retrieve property {0} for {1}\r\n{2}\r\n{3}",
                            enumname == null ? propid.ToString() : enumname, this._sop,
                            new System.Diagnostics.StackTrace(true), exception); }
                        catch {
                            Logger.Log.WriteLine("VSIP IDE", "Failure to retrieve property {0}\r\n{1}\r\n{1}", propid,
                            new System.Diagnostics.StackTrace(true), exception);
                        }
                    }
                    else
                    {
                        Logger.Log.WriteLine("VSIP IDE", "Failure to retrieve property {0}\r\n{1}\r\n{2}",
                            enumname == null ? propid.ToString() : enumname, new System.Diagnostics.StackTrace(true), exception);    
                    }
                }
                return hr;
            }
                
            // Based on WixLab.org; VSPackage.cs, SolutionProperty() method
            private int GetSolutionProperty(int propid, out object propertyObj)
            {
                // Reads a property of the solution itself rather than of a hierarchy node. When
                // the solution singleton or its service is missing, it returns E_FAIL with a null
                // output and logs nothing.
                int hr = VSConstants.E_FAIL;

                propertyObj = null;

                // Had an embedded dev, 10.0 version of VS2010 without the 10.0 SDK installed
                // resulting in Solution.Instance.Service being null.  No exception just null
                // reference. So we handle this by returning the default value...
                // returning fail code as the member having no value.
                if(Solution.Instance == null || Solution.Instance.Service == null)
                    return hr;
                
                Exception exception = null;
                try 
                {
                    hr = Solution.Instance.Service.GetProperty(propid, out propertyObj);
                }
                catch (Exception ex) 
                {
                    exception = ex;
                    propertyObj = null;
                    if (hr == VSConstants.S_OK)
                        hr = VSConstants.E_FAIL;
                }

                // Failure entries here use a stack trace without file information. They name the
                // property by enum name when known, otherwise by number.
                if (ErrorHandler.Failed(hr)) 
                {
                    if(exception==null)
                        exception = Marshal.GetExceptionForHR(hr);
                    try
                    {
                        string propenumname = GetPropEnumName(propid);
                        if(propenumname == null)
                        {
                            Logger.Log.WriteLine("VSIP IDE", "Failure to retrieve property {0} for {1}\r\n{2}\r\n{3}", 
                                propid, this._sop, new System.Diagnostics.StackTrace(), exception);
                        }
                        else
                        {
                            Logger.Log.WriteLine("VSIP IDE", "Failure to retrieve property {0} for {1}\r\n{2}\r\n{3}",
                                propenumname, this._sop, new System.Diagnostics.StackTrace(), exception);
                        }
                    }
                    catch {
                        // Fallback entry, used if writing the detailed message or formatting the
                        // owner throws.
                        Logger.Log.WriteLine("VSIP IDE", "Failure to retrieve property {0}\r\n{1}\r\n{2}",
                            propid, new System.Diagnostics.StackTrace(), exception);
                    }
                }
                return hr;
            }

            // __VSSPROPID---------------
            public int Get(__VSPROPID2 propid, out bool boolProperty)
            {
                // Unboxes a solution bool. If the call succeeds but yields null or a non-bool, the
                // cast throws and the method returns E_FAIL with false. Example: S_OK with a null
                // value gives E_FAIL and false.
                boolProperty = false;
                object propObj = null;
                int hr = GetSolutionProperty((int)propid, out propObj);

                try
                {
                    if (ErrorHandler.Succeeded(hr))
                    {
                        boolProperty = (bool)propObj;
                    }
                }
                catch {
                    return hr == VSConstants.S_OK ? VSConstants.E_FAIL : hr;
                }
                return hr;
            }

            public int Get(__VSPROPID2 propid, out string stringProperty)
            {
                // A null value casts to a null string without throwing, so S_OK with null leaves
                // stringProperty null, not "".
                stringProperty = "";
                object propObj = null;
                int hr = GetSolutionProperty((int)propid, out propObj);

                try
                {
                    if (ErrorHandler.Succeeded(hr))
                    {
                        stringProperty = (string)propObj;
                    }
                }
                catch {
                    return hr == VSConstants.S_OK ? VSConstants.E_FAIL : hr;
                }
                return hr;
            }

            // __VSHPROPID----------------

            public int Get(uint node, __VSHPROPID propid, out uint uintProperty)
            {
                // Reads through the int overload, so failures return 0. In the default unchecked
                // context a negative int maps to a large uint; for example, -1 becomes 4294967295.
                uintProperty = 0;
                int intProperty = 0;
                int hr = Get(node, propid, out intProperty);
                try
                {
                    if (ErrorHandler.Succeeded(hr))
                    {
                        uintProperty = (uint)intProperty;
                    }
                }
                catch {
                    return hr == VSConstants.S_OK ? VSConstants.E_FAIL : hr;
                }
                return hr;
            }

            /// <summary>
            /// Int hierarchy property. The flag goes to the raw reader so that not-implemented
            /// failures can stay out of the log. A null or non-int value with S_OK returns E_FAIL
            /// and 0.
            /// </summary>
            public int Get(
                uint node,
                __VSHPROPID propid,
                bool doNotLogNotImplementedException,
                out int intProperty)
            {
                intProperty = 0;
                object val = null;
                int hr = this.GetHierarchyProperty(node, (int)propid, doNotLogNotImplementedException, out val);
                try
                {
                    if (ErrorHandler.Succeeded(hr))
                    {
                        intProperty = (int)val;
                    }
                }
                catch {
                    return hr == VSConstants.S_OK ? VSConstants.E_FAIL : hr;
                }
                return hr;
            }

            /// <summary>
            /// Int read that logs every failure.
            /// </summary>
            public int Get(uint node, __VSHPROPID propid, out int intProperty)
            {
                return Get(node, propid, false, out intProperty);
            }

            /// <summary>
            /// Bool hierarchy property. Failure or a value that can't be unboxed gives false; a bad
            /// value also turns S_OK into E_FAIL.
            /// </summary>
            public int Get(uint node, __VSHPROPID propid, out bool boolProperty)
            {
                boolProperty = false;
                object val = null;
                int hr = this.GetHierarchyProperty(node, (int)propid, out val);
                try
                {
                    if (ErrorHandler.Succeeded(hr))
                    {
                        boolProperty = (bool)val;
                    }
                }
                catch {
                    return hr == VSConstants.S_OK ? VSConstants.E_FAIL : hr;
                }
                return hr;
            }

            /// <summary>
            /// Same unboxing as the __VSHPROPID bool overload, for the __VSHPROPID2 IDs.
            /// </summary>
            public int Get(uint node, __VSHPROPID2 propid, out bool boolProperty)
            {
                boolProperty = false;
                object val = null;
                int hr = this.GetHierarchyProperty(node, (int)propid, out val);
                try
                {
                    if (ErrorHandler.Succeeded(hr))
                    {
                        boolProperty = (bool)val;
                    }
                }
                catch {
                    return hr == VSConstants.S_OK ? VSConstants.E_FAIL : hr;
                }
                return hr;
            }

            /// <summary>
            /// The cast is tried only after a success. A null value gives a null stringProperty
            /// with the original code, while a non-string value returns E_FAIL for S_OK.
            /// </summary>
            public int Get(uint node, __VSHPROPID propid, bool doNotLogNotImplementedException, out string stringProperty)
            {
                stringProperty = string.Empty;

                object val = null;
                int hr = this.GetHierarchyProperty(node, (int)propid, doNotLogNotImplementedException, out val);
                if(ErrorHandler.Succeeded(hr))
                {
                    try
                    {
                        stringProperty = (string)val;
                    }
                    catch(Exception){
                        return hr == VSConstants.S_OK ? VSConstants.E_FAIL : hr;
                    }
                }
                return hr;
            }

            /// <summary>
            /// String read that logs every failure, including not-implemented ones.
            /// </summary>
            public int Get(uint node, __VSHPROPID propid, out string stringProperty)
            {
                return Get(node, propid, false, out stringProperty);
            }

            /// <summary>
            /// Wraps the GUID reader. If the reader throws, hr is still S_FALSE, so the method
            /// returns S_FALSE with Guid.Empty.
            /// </summary>
            public int GetProjectGuid(uint node, __VSHPROPID propid, out Guid guidProperty)
            {
                int hr = VSConstants.S_FALSE;
                try
                {
                    hr = GetHierarchyGuidProperty(node, (int)propid, out guidProperty);
                }
                catch
                {
                    guidProperty = Guid.Empty;
                    if (hr == VSConstants.S_OK)
                        hr = VSConstants.E_FAIL;
                }
                return hr;
            }

            /// <summary>
            /// Casts the raw value to IVsHierarchy. A null value succeeds with null. An object that
            /// doesn't provide the interface makes the cast throw, which turns S_OK into E_FAIL.
            /// </summary>
            public int Get(uint node, __VSHPROPID propid, out IVsHierarchy hierProperty)
            {
                hierProperty = null;
                object val = null;
                int hr = this.GetHierarchyProperty(node, (int)propid, out val);
                try
                {
                    if (ErrorHandler.Succeeded(hr))
                    {
                        hierProperty = (IVsHierarchy)val;
                    }
                }
                catch
                {
                    return hr == VSConstants.S_OK ? VSConstants.E_FAIL : hr;
                }
                return hr;
            }

            /// <summary>
            /// Checks the four enums in a fixed order, and the first that defines propid supplies
            /// the name. An ID defined in several enums is named after the earliest one; an ID in
            /// none returns null.
            /// </summary>
            private static string GetPropEnumName(int propid)
            {
                string str = null;
                if (Enum.IsDefined(typeof(__VSHPROPID), propid))
                {
                    str = Enum.GetName(typeof(__VSHPROPID), propid);
                }
                else if (Enum.IsDefined(typeof(__VSHPROPID2), propid))
                {
                    str = Enum.GetName(typeof(__VSHPROPID2), propid);
                }
                else if (Enum.IsDefined(typeof(__VSPROPID), propid))
                {
                    str = Enum.GetName(typeof(__VSPROPID), propid);
                }
                else if (Enum.IsDefined(typeof(__VSPROPID2), propid))
                {
                    str = Enum.GetName(typeof(__VSPROPID2), propid);
                }
                return str;
            }
        }

        /// <summary>
        /// Root hierarchy that the retriever reads. When it is null, hierarchy property reads
        /// return E_FAIL instead of throwing.
        /// </summary>
        public abstract IVsHierarchy Hierarchy
        {
            get;
        }

        public abstract string FilePath
        {
            get;
        }

        public abstract bool IsControlled
        {
            get;
        }

        public abstract ControlledSolutionOrProject Controlled
        {
            get;
        }

        /// <summary>
        /// Saves binding information; subclasses implement it.
        /// </summary>
        public abstract void SaveBindingInfo();

        /// <summary>
        /// The retriever only stores the reference, so subclass fields it later reads through
        /// Hierarchy are used only when a property is actually fetched.
        /// </summary>
        protected SolutionOrProject()
        {
            _property = new PropertyRetriever(this);
        }

        /// <summary>
        /// Sets _filePath back to null.
        /// </summary>
        public void InvalidateFilePath()
        {
            _filePath = null;
        }

        /// <summary>
        /// Directory part of FilePath, taken with Path.GetDirectoryName. It is null when FilePath
        /// is null.
        /// </summary>
        public string DiskFolderPath
        {
            get
            {
                return Path.GetDirectoryName(this.FilePath);
            }
        }

        /// <summary>
        /// Root-node name, read with the not-implemented flag set. The result is never null: a
        /// failure or null value gives an empty string.
        /// </summary>
        public string Name
        {
            get
            {
                string name = null;
                // http://msdn.microsoft.com/en-us/library/microsoft.visualstudio.shell.interop.__vsfpproperty.aspx
                int hr = _property.Get(
                    (uint)VSConstants.VSITEMID.Root, 
                    __VSHPROPID.VSHPROPID_Name, 
                    true, // Some types of projects don't implement this property and will end up throwing a
                    // NotImplementedException like the web site project.  Occured in 9.0 versions too
                    // so this was handled like this back then
                    out name);

                if (ErrorHandler.Succeeded(hr)
                    && !string.IsNullOrEmpty(name))
                {
                    // Web Site Projects will report the Name as "http://localhost/tst23/ (loading...)" if the project is still loading.
                    // so we need to strip off that part.
                    int i = name.IndexOf(" (loading...)");
                    // Cuts the name at the loading marker. For example, "Site1 (loading...)"
                    // becomes "Site1"; a name without the marker is left unchanged.
                    if (i > -1)
                        name = name.Substring(0, i);
                }
                return name==null? string.Empty : name;
            }
        }

        public string FileName
        {
            get
            {
                return System.IO.Path.GetFileName(this.FilePath);
            }
        }

        /// <summary>
        /// Selection for this hierarchy's root item. pHier is whatever Hierarchy returns, which may
        /// be null.
        /// </summary>
        public VSITEMSELECTION Node
        {
            get
            {
                VSITEMSELECTION vsSel = new VSITEMSELECTION();
                vsSel.pHier = this.Hierarchy;
                vsSel.itemid = (uint) VSConstants.VSITEMID.Root;
                return vsSel;
            }
        }

        /// <summary>
        /// Calls Hierarchy directly, so it requires a non-null Hierarchy. A failed HRESULT returns
        /// null after logging.
        /// </summary>
        public string CanonicalName
        {
            get
            {
                string canonName = null;
                int hr = this.Hierarchy.GetCanonicalName(
                    (uint)VSConstants.VSITEMID.Root,
                    out canonName);

                if (ErrorHandler.Failed(hr))
                {
                    canonName = null;
                    Logger.Log.WriteLine("VSIP IDE", "Failed to retrieve canonical name.");
                }
                return canonName;
            }
        }

        /// <summary>
        /// Null when the hierarchy doesn't implement IVsPersistHierarchyItem2.
        /// </summary>
        public IVsPersistHierarchyItem2 PersistHierarchyItem2
        {
            get
            {
                return this.Hierarchy as IVsPersistHierarchyItem2;
            }
        }

        // The arguments to Get(...) might be 0u because Solutions get passed into this function
        // so protect against this by construction of GetIconIndex()
        public int GetIconIndex()
        {
            // Always asks for the root item. On failure it returns 0 after logging.
            return GetIconIndex((uint)VSConstants.VSITEMID.Root);
        }

        /// <summary>
        /// Hashtable used as a set: each solution-folder hierarchy is a key mapped to true. A
        /// failed enumeration throws through ThrowOnFailure. Items are fetched one at a time until
        /// Next returns something other than S_OK or fetches nothing.
        /// </summary>
        public static Hashtable GetSolutionFoldersEnum()
        {
            Hashtable hTable = new Hashtable();
            IVsSolution pSol = (IVsSolution)Package.GetGlobalService(typeof(SVsSolution));				
            Guid guidSolutionFolder = SOLUTIONFOLDER_PROJECTGUID;
            IEnumHierarchies ppEnum;
            ErrorHandler.ThrowOnFailure((pSol.GetProjectEnum((uint)__VSENUMPROJFLAGS.EPF_MATCHTYPE, ref guidSolutionFolder, out ppEnum)));

            IVsHierarchy[] rgelt = new IVsHierarchy[1];
            uint fetched;
            while (ppEnum.Next(1, rgelt, out fetched) == VSConstants.S_OK && fetched == 1)
            {
                hTable[rgelt[0]] = true;
            }
            return hTable;
        }

        /// <summary>
        /// Lists loaded projects and keeps only the hierarchies whose Project wrapper reports
        /// IsControllable, in enumeration order. Unlike GetSolutionProperty, this dereferences
        /// Solution.Instance.Service without a null check and throws if the enumeration fails.
        /// </summary>
        public static List<IVsHierarchy> GetLoadedControllableProjectList()
        {
            List<IVsHierarchy> hList = new List<IVsHierarchy>();
            Guid guid = Guid.Empty;
            IEnumHierarchies ppEnum;
            ErrorHandler.ThrowOnFailure((Solution.Instance.Service.GetProjectEnum((uint)__VSENUMPROJFLAGS.EPF_LOADEDINSOLUTION, ref guid, out ppEnum)));

            IVsHierarchy[] rgelt = new IVsHierarchy[1];
            uint fetched;
            while (ppEnum.Next(1, rgelt, out fetched) == VSConstants.S_OK && fetched == 1)
            {
                Project p = new Project(rgelt[0]);
                if (p.IsControllable())
                    hList.Add(rgelt[0]);
            }
            return hList;
        }

        /// <summary>
        /// The solution hierarchy maps to the shared Solution.Instance. Any other hierarchy gets a
        /// new Project wrapper on each call.
        /// </summary>
        public static SolutionOrProject Get(IVsHierarchy hierarchy)
        {
            return Solution.IsSolutionHierarchy(hierarchy) ? (SolutionOrProject)Solution.Instance :
                (SolutionOrProject)(new Project(hierarchy));
        }

        /// <summary>
        /// Returns itemid 0 with a null pHier when nothing matches, and callers test itemid for 0.
        /// A .sln path matches first. Otherwise each controllable project is tried in order: its
        /// own file matches as the project root, else the project's own file search runs. The first
        /// hit wins.
        /// </summary>
        public static VSITEMSELECTION GetFileNode(string diskPath)
        {
            VSITEMSELECTION node = new VSITEMSELECTION();
            node.pHier = null;
            node.itemid = 0u;
            
            // Check for the file being the .sln.  If it is, we've
            // got the node.
            if (Solution.IsSolutionFile(diskPath))
            {
                node = Solution.Instance.Node;				
                return node;
            }

            // Look for the node among all of the controllable projects.
            List<IVsHierarchy> projectList = SolutionOrProject.GetLoadedControllableProjectList();
            foreach (IVsHierarchy h in projectList)
            {
                Project p = new Project(h);
                if(VaultLib.FilePathUtil.AreEqual(p.FilePath, diskPath))
                {
                    node.pHier = p.Hierarchy;
                    node.itemid = (uint)VSConstants.VSITEMID.Root;
                    return node;
                }
                // The project's search result replaces node. A zero itemid means no hit, so the
                // loop moves on and node keeps that result.
                node = p.GetFileNode(diskPath);
                if (node.itemid != 0u)
                    return node;
            }
            return node;
        }

        /// <summary>
        /// Same not-found convention as GetFileNode. A project root matches a folder path only for
        /// a web site project whose directory equals the path; otherwise each project's own folder
        /// search is tried in order.
        /// </summary>
        public static VSITEMSELECTION GetFolderNode(string diskPath)
        {
            VSITEMSELECTION node = new VSITEMSELECTION();
            node.pHier = null;
            node.itemid = 0u;

            // Look for the node among all of the controllable projects.
            List<IVsHierarchy> projectList = SolutionOrProject.GetLoadedControllableProjectList();
            foreach (IVsHierarchy h in projectList)
            {
                Project p = new Project(h);
                if (p.IsWebSiteProject && VaultLib.FilePathUtil.AreEqual(p.DiskFolderPath, diskPath))
                {
                    node.pHier = p.Hierarchy;
                    node.itemid = (uint)VSConstants.VSITEMID.Root;
                    return node;
                }
                node = p.GetFolderNode(diskPath);
                if (node.itemid != 0u)
                    return node;
            }
            return node;
        }

        /// <summary>
        /// The file lookup runs first, so a path found as a file is never reported as a folder.
        /// isFolder becomes true only when the folder search succeeds.
        /// </summary>
        public static VSITEMSELECTION GetFileOrFolderNode(string diskPath, out bool isFolder)
        {
            isFolder = false;
            VSITEMSELECTION node = SolutionOrProject.GetFileNode(diskPath);
            if (node.itemid == 0u)
            {
                node = SolutionOrProject.GetFolderNode(diskPath);

                if (node.itemid != 0u)
                    isFolder = true;
            }
            
            return node;
        }

        // Icon index should be different for each itemid, but not well documented
        // http://msdn.microsoft.com/en-us/library/microsoft.visualstudio.shell.interop.__vshpropid.aspx
        public int GetIconIndex(uint itemid, bool doNotLogException)
        {
            // On a failed read the retriever has already set iconIndex to 0, which is returned.
            // The flag suppresses not-implemented log entries in the retriever and the extra log
            // call here; other failures are still logged by the retriever when its log class is
            // enabled.
            int iconIndex;
            int hr = _property.Get(itemid, __VSHPROPID.VSHPROPID_IconIndex, doNotLogException, out iconIndex);
            if (ErrorHandler.Failed(hr) && !doNotLogException)
            {
                VsipUtility.LogErrorIfFailed(hr);
            }

            return iconIndex;
        }

        /// <summary>
        /// Same read with no suppression; a failure returns 0 and is logged.
        /// </summary>
        public int GetIconIndex(uint itemid)
        {
            int iconIndex;
            VsipUtility.LogErrorIfFailed(_property.Get(itemid, __VSHPROPID.VSHPROPID_IconIndex, out iconIndex));
            return iconIndex;
        }

        /// <summary>
        /// The retriever sets its out value to 0 before reading, so the -1 assigned here is always
        /// replaced and a failure returns 0.
        /// </summary>
        public int GetOpenFolderIconIndex(uint itemid, bool doNotLogException)
        {
            int iconIndex = -1;
            int hr = _property.Get(itemid, __VSHPROPID.VSHPROPID_OpenFolderIconIndex, doNotLogException, out iconIndex);
            if (ErrorHandler.Failed(hr) && !doNotLogException)
            {
                VsipUtility.LogErrorIfFailed(hr);
            }

            return iconIndex;
        }

        /// <summary>
        /// Logs every failure.
        /// </summary>
        public int GetOpenFolderIconIndex(uint itemid)
        {
            return GetOpenFolderIconIndex(itemid, false);
        }

        /// <summary>
        /// Builds the list from three sources in order. First it uses the root's icon image list
        /// drawn as a strip; this always uses the root, whatever itemId is. Next it uses the icon
        /// handle for itemId. Last it falls back to one blank square in the control color, so the
        /// list always has at least one image.
        /// </summary>
        public ImageList GetImageList(uint itemId)
        {
            ImageList imageList = null;
            Bitmap bmp = null;
            Graphics gfx = null;
            // modified the code from http://msdn.microsoft.com/en-us/library/bb165794.aspx as well
            // as http://social.msdn.microsoft.com/Forums/en-US/vsx/thread/02ef6562-d7db-4a2a-b89a-b9c9b520f87e
            // to handle both the image list and the icon handle properties
            object property;
            bool successful = ErrorHandler.Succeeded(this.Hierarchy.GetProperty((uint)VSConstants.VSITEMID.Root, (int)__VSHPROPID.VSHPROPID_IconImgList, out property));
            if (successful && property != null)
            {
                IntPtr hImageList = VsipUtility.ConvertHandleObjectToIntPtr(property);
                HandleRef hr = new HandleRef(null, hImageList);
                // Each icon is drawn 16 pixels further right. For example, 5 icons give an 80x16
                // bitmap with icon 3 at x = 48.
                int nrOfIcons = UnsafeNativeMethods.ImageList_GetImageCount(hr);
                if (nrOfIcons > 0)
                {
                    bmp = new Bitmap(16 * nrOfIcons, 16);
                    gfx = Graphics.FromImage(bmp);
                    IntPtr hdc = IntPtr.Zero;
                    try
                    {
                        hdc = gfx.GetHdc();
                        HandleRef handleRef = new HandleRef(null, hdc);
                        for (int index = 0; index < nrOfIcons; ++index)
                        {
                            UnsafeNativeMethods.ImageList_Draw(hr, index, handleRef, index * 16, 0, 0);
                        }
                    }
                    finally
                    {
                        // The device context is released in finally, so a failing draw still
                        // returns it to the Graphics object.
                        if (hdc != IntPtr.Zero)
                            gfx.ReleaseHdc(hdc);
                    }
                }
            }
            
            if (bmp == null)
            {
                object icon = null;
                successful = ErrorHandler.Succeeded(this.Hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_IconHandle, out icon));
                if(successful && icon != null)
                {
                    IntPtr ptr = VsipUtility.ConvertHandleObjectToIntPtr(icon);
                    if (ptr != IntPtr.Zero)
                    {
                        // A single icon gives a one-image strip.
                        Icon i = Icon.FromHandle(ptr);
                        bmp = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        gfx = Graphics.FromImage(bmp);
                        using (gfx)
                        {
                            gfx.DrawIcon(i, 0, 0);
                        }
                    }
                }
            }

            if(bmp == null)
            {
                bmp = new Bitmap(16, 16);
                gfx = Graphics.FromImage(bmp);
                using (gfx)
                {
                    gfx.FillRectangle(SystemBrushes.Control, 0, 0, 16, 16);
                }
            }

            // AddStrip splits the bitmap into ImageSize-wide images, so the 16x16 size must be set
            // before it runs. For example, the 80-pixel strip yields 5 images.
            imageList = new ImageList();
            imageList.ColorDepth = ColorDepth.Depth24Bit;
            imageList.ImageSize = new Size(16, 16);
            imageList.Images.AddStrip(bmp);

            return imageList;
        }

        /// <summary>
        /// Finds the parent of a node. The solution root has no parent and gets a null pHier with
        /// Nil. Within one hierarchy the item's own parent is used. At a project root, the search
        /// climbs to the parent hierarchy: the solution gives its root node, while a containing
        /// project gives the parent of the item that holds this project there.
        /// </summary>
        public static VSITEMSELECTION GetParentNode(VSITEMSELECTION node)
        {
            VSITEMSELECTION parentNode;
            if (Solution.IsSolutionHierarchy(node.pHier) && node.itemid == (uint)VSConstants.VSITEMID.Root)
            {
                parentNode.pHier = null;
                parentNode.itemid = (uint)VSConstants.VSITEMID.Nil;
                return parentNode;
            }

            Project p = new Project(node.pHier);

            uint parentId = p.GetParentItemID(node.itemid);
            if (parentId != (uint)VSConstants.VSITEMID.Nil)
            {
                parentNode.pHier = node.pHier;
                parentNode.itemid = parentId;
                return parentNode;
            }

            SolutionOrProject sop = Get(p.ParentHierarchy);
            if (sop is Solution)
                return Solution.Instance.Node;

            Project parentProj = (Project)sop;
            // GetParentHierarchyItemId gives the item in the parent hierarchy that stands for this
            // nested project, and its parent there is the result. A solution folder with no such
            // parent returns its own root instead.
            parentId = parentProj.GetParentItemID(p.GetParentHierarchyItemId(node.itemid));
            parentNode.pHier = parentProj.Hierarchy;
            if(parentProj.IsSolutionFolderProject && parentId == (uint)VSConstants.VSITEMID.Nil)
            {
                parentNode.itemid = (uint)VSConstants.VSITEMID.Root;
            }
            else
            {
                parentNode.itemid = parentId;
            }
            return parentNode;
        }
    }
}
