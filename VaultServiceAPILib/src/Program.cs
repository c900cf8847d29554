/*
 * Converts a Visual Studio solution and the projects it loads from one source control binding to
 * another, or strips the bindings, either as a console tool or through the public RebindSolution
 * entry. Main parses switches into the static fields, reads the server path and repository id from
 * mssccprj.scc, then hands off to RebindSolution. RebindSolution loads the solution into s_sln
 * through loadSolution and rewrites it. The static fields are shared state: parseArgs must run
 * before Main reads them, and s_bRemoveBindings is set only by parseArgs and never reset, so later
 * RebindSolution calls in the same process see its value.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using VaultLib;
using sln2vault = VaultServiceAPILib;

namespace VaultServiceAPILib
{
    public class Program
    {
        /// <summary>
        /// Set by -r; when true the mssccprj.scc lookup is skipped and the flag is passed to every
        /// rewrite call.
        /// </summary>
        static public bool s_bRemoveBindings = false;
        /// <summary>
        /// Path from the command line; RebindSolution overwrites it with its solution argument
        /// before loadSolution reads it.
        /// </summary>
        static public string s_strSolution;
        /// <summary>
        /// Chosen by -f, -o or -v; Vault is the default.
        /// </summary>
        static public Brander.Mode s_modeBrander = Brander.Mode.Vault;
        /// <summary>
        /// Created by loadSolution, then given its server and repository values and rewritten by
        /// RebindSolution.
        /// </summary>
        static sln s_sln;

        /// <summary>
        /// Bad arguments print the usage text; valid ones rebind the solution through
        /// RebindSolution. The server and repository id come from the MSSCCI binding being
        /// converted: the solution's section of the mssccprj.scc beside it. The repository's
        /// unique id is not looked up, so it is left empty. Errors set the exit code to 1.
        /// </summary>
        public static void Main(string[] args)
        {
            // util.Errors is pointed at this list before parseArgs runs, so option errors are
            // reported into it; RebindSolution points util.Errors at the same list again.
            ArrayList alErrors = new ArrayList();
            util.Errors = alErrors;
            // An empty argument list shows the usage at once without calling parseArgs.
            if (args.Length == 0 || !parseArgs(args))
            {
                string usage = "To change the binding of your solution and referenced projects from the MSSCCI to the VSIP plugin,\n";
                usage += "use the following options:\n";
                usage += "\n";
                usage += "Usage: [-t[est]] [-f[ortress] | -v[ault] | [vault pr]-o] -u[sername] <username> -p[assword] <password> <solution.sln>\n";
                usage += "\n";
                usage += "    Your username and password are required to lookup the repository id; no files will\n";
                usage += "    be checked in or out.\n";
                usage += "\n";
                usage += "    You may select the Vault version of the plugin; by default the Vault plugin\n";
                usage += "    will be selected.\n";
                usage += "\n";
                usage += "    The -test option writes all changes to .test suffixed versions of the .sln and various project\n";
                usage += "    files without altering the input files; you can use this for dry run testing.\n";
                usage += "\n";
                usage += "To unbind the your solution and referenced projects from any source code control plugin, use the \n";
                usage += "following options:\n";
                usage += "\n";
                usage += "Usage: [-t[est]] [-r[emove]] <solution.sln>\n";
                usage += "\n";
                Console.WriteLine(usage);
                return;
            }

            // These defaults are passed on unchanged when no lookup happens, either because
            // bindings are being removed or because the solution file does not exist.
            string strServerURL = string.Empty;
            int nRepID = -1;
            // A missing file skips the lookup, and RebindSolution still runs with the defaults.
            if (!s_bRemoveBindings && File.Exists(s_strSolution))
            {
                // Example: for C:\src\App.sln the section is App.sln and the file read is
                // C:\src\mssccprj.scc; GetFullPath makes a bare App.sln resolve against the
                // current directory.
                string strSection = Path.GetFileName(s_strSolution);
                mssccprj scc = new mssccprj(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(s_strSolution)), "mssccprj.scc"));
                // A failed lookup returns before RebindSolution runs, so nothing is rewritten.
                if (!scc.Valid || !scc.getServicePath(strSection, out strServerURL) || !scc.getRepositoryId(strSection, out nRepID))
                {
                    Environment.ExitCode = 1;
                    return;
                }
            }
            // parseArgs sets the suffix to .test for -t, so a non-empty suffix means a dry run;
            // RebindSolution then sets the suffix again from this flag.
            RebindSolution(s_strSolution, strServerURL, nRepID, string.Empty, util.OutputFileSuffix != string.Empty, alErrors);
            Environment.ExitCode = alErrors.Count == 0 ? 0 : 1;
        }

        /// <summary>
        /// Points util at the brander and the error list, sets the output suffix, loads the
        /// solution into s_sln and rewrites it with the given server, repository id and guid. When
        /// the path does not load as a solution and does not end in .sln, it is rewritten as a
        /// single project file instead. If making files writeable or rewriting fails, it returns
        /// without the completion log line.
        /// </summary>
        public static void RebindSolution(string solution, string ServerURL, int RepID, string RepGUID, bool testOnly, ArrayList errors)
        {
   
            sln2vault.util.Brander = VaultLib.Brander.getInstance();

            // testOnly always replaces the suffix, so a .test left by parseArgs does not carry
            // into a later call made with false.
            if(testOnly==true)
            {
                util.OutputFileSuffix = ".test";
            }
            else
            {
                util.OutputFileSuffix = "";
            }

            util.Errors = errors;

            util.Log(string.Format("MSSCCI2VSIP for {0}", VaultLib.Brander.ProductName));

            s_strSolution = solution;

            if (!loadSolution())
            {
                // EndsWith is case-sensitive, so App.SLN that fails to load is also tried as a
                // project file.
                if (s_strSolution.EndsWith(".sln") == false)
                {
                    prj p = new prj(s_strSolution, false);
                    p.MakeWriteable();
                    p.Rewrite("Test Name", ServerURL, RepID, RepGUID, s_bRemoveBindings);
                }
                return;
            }

            // These values are set on s_sln before RewriteAll runs.
            s_sln.RepositoryId = RepID;
            s_sln.RepositoryGuid = RepGUID;
            s_sln.ServerURL = ServerURL;

            // Each failure returns early; anything already reported stays in the error list for
            // the caller.
            if (!s_sln.MakeWriteable())
                return;
            if (!s_sln.RewriteAll(s_bRemoveBindings))
                return;

            util.Log(string.Format("Conversion completed.", new object[0]));
            
        }


        private static bool parseArgs(string[] args)
        {
            bool solutionGiven = false;

            // The index advances inside each branch because -u and -p consume two arguments.
            for (int i = 0; i < args.Length; )
            {
                string arg = args[i];

                // Options match on the dash and first letter only, so -t, -test and -tx all select
                // test mode.
                if (arg.StartsWith("-t") || arg.StartsWith("-T"))
                {
                    util.OutputFileSuffix = ".test";
                    ++i;
                }
                else if (arg.StartsWith("-f") || arg.StartsWith("-F") || arg.StartsWith("-o") || arg.StartsWith("-O"))
                {
                    // -o selects the same Fortress mode as -f.
                    s_modeBrander = Brander.Mode.Fortress;
                    ++i;
                }
                else if (arg.StartsWith("-v") || arg.StartsWith("-V"))
                {
                    s_modeBrander = Brander.Mode.Vault;
                    ++i;
                }
                else if (arg.StartsWith("-u") || arg.StartsWith("-U"))
                {
                    // The following argument is taken as the option's value and stepped over
                    // without being stored; with nothing after the option, the arguments are
                    // rejected.
                    ++i;
                    if (i == args.Length) return false;
                    ++i;
                }
                else if (arg.StartsWith("-p") || arg.StartsWith("-P"))
                {
                    ++i;
                    if (i == args.Length) return false;
                    ++i;
                }
                else if (arg.StartsWith("-r") || arg.StartsWith("-R"))
                {
                    s_bRemoveBindings = true;
                    ++i;
                }
                else if (arg.StartsWith("-"))
                {
                    // Any other dash-prefixed word is rejected; a bare word becomes the solution
                    // path, and a second bare word is an error.
                    util.Err(string.Format("Unknown command line option [{0}]", arg));
                    return false;
                }
                else
                {
                    if (solutionGiven)
                    {
                        util.Err(string.Format("More than one solution given [{0}] and [{1}]", s_strSolution, arg));
                        return false;
                    }
                    s_strSolution = args[i];
                    solutionGiven = true;
                    ++i;
                }
            }
            // Options alone, with no solution path, fail here.
            if (!solutionGiven)
            {
                util.Err(string.Format("No solution given on command line."));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates s_sln from s_strSolution and loads its projects. Returns false when the file is
        /// not valid as a solution or LoadProjects returns false, and s_sln keeps the partly loaded
        /// object.
        /// </summary>
        private static bool loadSolution()
        {
            s_sln = new sln(s_strSolution);
            if (!s_sln.Valid) return false;

            if (!s_sln.LoadProjects()) return false;

            return true;
        }
    }
}
