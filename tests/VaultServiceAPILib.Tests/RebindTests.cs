/*
 * Tests for rebinding solutions and projects to a source-control server. Each test writes
 * temporary project, solution and scc files into a folder of its own, runs prj, mssccprj or
 * Program on them, and reloads the results as XML or text to check the binding fields. util's
 * error list and output suffix, and Program's mode and removal flag, are static. So the
 * constructor points util.Errors at this instance's list and clears the suffix, and Dispose
 * restores the suffix, mode and flag and deletes the folder; each test then starts from the same
 * state whatever the last one changed. In Rewrite calls the local path written is the repository
 * id and the string after it joined by a tilde, so 3 and "abc" give "3~abc".
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using VaultLib;
using VaultServiceAPILib;
using Xunit;

// util's settings are static: these tests share one class so they never run at the same time.
public class RebindTests : IDisposable
{
    /// <summary>
    /// Field's XPath must bind this namespace to a prefix, because an unprefixed XPath 1.0 name
    /// never matches elements in a default namespace.
    /// </summary>
    const string MsBuildNs = "http://schemas.microsoft.com/developer/msbuild/2003";
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets a fresh GUID-named
    /// folder and files never collide between tests.
    /// </summary>
    readonly string _dir = Path.Combine(Path.GetTempPath(), "rebind-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Receives the messages util reports; the tests search it for the field name or text of a
    /// failure.
    /// </summary>
    readonly ArrayList _errors = new ArrayList();

    public RebindTests()
    {
        Directory.CreateDirectory(_dir);
        // util.Errors is static, so it is repointed in every constructor; otherwise errors would
        // land in the previous test's list.
        util.Errors = _errors;
        // An empty suffix makes rewrites overwrite the input itself; tests that want a side copy
        // set ".test" and Dispose clears it again.
        util.OutputFileSuffix = "";
    }

    public void Dispose()
    {
        // The suffix test, Main with -f and Main with -r change these statics, so they are
        // restored here for the tests that follow.
        util.OutputFileSuffix = "";
        Program.s_modeBrander = Brander.Mode.Vault;
        Program.s_bRemoveBindings = false;
        // Recursive delete, since tests create subfolders and .test copies next to the inputs.
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// Writes the text under the test folder and returns the full path, ready for prj or Program.
    /// </summary>
    string Write(string name, string text)
    {
        string path = Path.Combine(_dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Builds a project with two PropertyGroups: sccFields goes after AssemblyName in the first,
    /// and the second holds only OutputType, so a test can see which group receives added fields.
    /// </summary>
    static string CsProj(string sccFields) =>
        "<Project xmlns=\"" + MsBuildNs + "\"><PropertyGroup><AssemblyName>A</AssemblyName>" + sccFields +
        "</PropertyGroup><PropertyGroup><OutputType>Library</OutputType></PropertyGroup></Project>";

    /// <summary>
    /// Returns the text of the first matching element in any PropertyGroup, or null when none
    /// exists, which is how the removal tests see that a field is gone.
    /// </summary>
    static string Field(XmlDocument doc, string name)
    {
        XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
        ns.AddNamespace("x", MsBuildNs);
        XmlNode n = doc.SelectSingleNode("/x:Project/x:PropertyGroup/x:" + name, ns);
        return n == null ? null : n.InnerText;
    }

    [Fact]
    public void CsprojGetsTheRepositoryBindingInItsFirstPropertyGroup()
    {
        string path = Write("a.csproj", CsProj("<SccProjectName>SAK</SccProjectName><SccLocalPath>SAK</SccLocalPath>"));
        prj p = new prj(path, false);
        Assert.True(p.Valid);
        // Rewrite returns true once the file has been written with the new binding.
        Assert.True(p.Rewrite("A", "http://srv/VaultService", 3, "abc", false));

        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        Assert.Equal("3~abc", Field(doc, "SccLocalPath"));
        Assert.Equal("http://srv/VaultService", Field(doc, "SccAuxPath"));
        Assert.Equal(util.ProviderName(), Field(doc, "SccProvider"));
        Assert.Equal("A", Field(doc, "SccProjectName"));
        // The added fields carry the MSBuild namespace (no empty xmlns) and go to the first group.
        Assert.DoesNotContain("xmlns=\"\"", File.ReadAllText(path));
        // The first group starts with AssemblyName, SccProjectName and SccLocalPath (3 nodes); the
        // two added fields make 5, which shows the existing fields were updated in place rather
        // than duplicated, and nothing was placed in the second group.
        Assert.Equal(5, doc.DocumentElement.FirstChild.ChildNodes.Count);
    }

    [Fact]
    public void RemovingBindingsDropsAllFourFieldsButFailsUnwrittenWhenOneIsMissing()
    {
        string all = "<SccProjectName>A</SccProjectName><SccLocalPath>1~g</SccLocalPath><SccAuxPath>u</SccAuxPath><SccProvider>p</SccProvider>";
        string path = Write("full.csproj", CsProj(all));
        // With all four fields present, removal succeeds.
        Assert.True(new prj(path, false).Rewrite("A", "http://srv", 3, "abc", true));
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        Assert.Null(Field(doc, "SccProjectName"));
        Assert.Null(Field(doc, "SccProvider"));

        string partial = CsProj("<SccProjectName>A</SccProjectName><SccLocalPath>1~g</SccLocalPath>");
        string path2 = Write("partial.csproj", partial);
        // With only two of the four fields, removal returns false, leaves the file byte for byte
        // as it was, and reports the first missing field, SccAuxPath.
        Assert.False(new prj(path2, false).Rewrite("A", "http://srv", 3, "abc", true));
        Assert.Equal(partial, File.ReadAllText(path2));
        Assert.Contains(_errors.ToArray(), e => ((string)e).Contains("SccAuxPath"));
    }

    [Fact]
    public void VcprojBindingsAreRootAttributesAndRemovalToleratesMissingOnes()
    {
        // Here the bindings live as attributes of the root element, not as child elements.
        string path = Write("c.vcproj", "<?xml version=\"1.0\"?><VisualStudioProject Name=\"C\" SccProjectName=\"SAK\"><Files/></VisualStudioProject>");
        Assert.True(new prj(path, false).Rewrite("C", "http://srv", 7, "g7", false));
        XmlElement root = LoadRoot(path);
        Assert.Equal("C", root.GetAttribute("SccProjectName"));
        Assert.Equal("7~g7", root.GetAttribute("SccLocalPath"));
        Assert.Equal("http://srv", root.GetAttribute("SccAuxPath"));
        // removing bindings that match the given values removes them too
        Assert.True(new prj(path, false).Rewrite("C", "http://srv", 7, "g7", true));
        Assert.False(LoadRoot(path).HasAttribute("SccLocalPath"));

        // Only SccProjectName is present, yet removal still succeeds, unlike the csproj case
        // above.
        string path2 = Write("d.vcproj", "<VisualStudioProject Name=\"D\" SccProjectName=\"D\"><Files/></VisualStudioProject>");
        Assert.True(new prj(path2, false).Rewrite("D", "http://srv", 7, "g7", true));
        Assert.False(LoadRoot(path2).HasAttribute("SccProjectName"));
    }

    /// <summary>
    /// Reloads the file from disk so the assertions see what was written, not an in-memory copy.
    /// </summary>
    static XmlElement LoadRoot(string path)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        return doc.DocumentElement;
    }

    [Fact]
    public void TestSuffixLeavesTheInputAndKeepsAnEarlierOutput()
    {
        string text = CsProj("<SccProjectName>SAK</SccProjectName>");
        string path = Write("t.csproj", text);
        // With a suffix set, Rewrite writes to path + ".test" and leaves the input alone.
        util.OutputFileSuffix = ".test";
        Assert.True(new prj(path, false).Rewrite("T", "http://srv", 1, "g", false));
        Assert.Equal(text, File.ReadAllText(path));
        string output = File.ReadAllText(path + ".test");
        Assert.Contains("1~g", output);

        // A second rewrite with other values still returns true, but the earlier .test output
        // stays unchanged, so an existing output is kept.
        Assert.True(new prj(path, false).Rewrite("T", "http://other", 2, "h", false));
        Assert.Equal(output, File.ReadAllText(path + ".test"));
    }

    [Fact]
    public void UnsupportedProjectTypeIsInvalid()
    {
        // A .fsproj is not a supported project type and is invalid.
        string path = Write("x.fsproj", "<Project/>");
        Assert.False(new prj(path, false).Valid);
        // With true as the second argument, a URL-shaped path counts as valid even though no such
        // file exists.
        Assert.True(new prj(Path.Combine(_dir, "http://localhost/site/"), true).Valid);
    }

    [Fact]
    public void DbpProjectReplacesSccLinesBeforeTheFirstFolder()
    {
        // The text format holds its Scc lines inside the DataProject block; the new ones have to
        // go before the first Begin Folder line.
        string path = Write("db.dbp", "# Microsoft Developer Studio Project File\r\nBegin DataProject = \"Db\"\r\n\tSccProjectName = \"old\"\r\n\tMSDTVersion = \"80\"\r\n\tBegin Folder = \"Scripts\"\r\n\tEnd\r\nEnd\r\n");
        Assert.True(new prj(path, false).Valid);
        Assert.True(new prj(path, false).Rewrite("Db", "http://srv", 5, "g5", false));
        string[] lines = File.ReadAllLines(path);
        Assert.DoesNotContain("\tSccProjectName = \"old\"", lines);
        int folder = Array.IndexOf(lines, "\tBegin Folder = \"Scripts\"");
        // SccLocalPath sits three lines above the folder and SccProvider directly above it, so the
        // new block ends right before the folder.
        Assert.Equal("\tSccLocalPath = \"5~g5\"", lines[folder - 3]);
        Assert.Equal("\tSccProvider = \"" + util.ProviderName() + "\"", lines[folder - 1]);
    }

    [Fact]
    public void SccFileGivesServicePathAndRepositoryIdFromAuxPath()
    {
        // The first two lines, a quoted empty string and a brace, are neither section headers nor
        // key = value pairs, so the whole file is invalid even though later sections are well
        // formed.
        string path = Write("a.vssscc", "\"\"\r\n{\r\n[$/Proj]\r\nSCC_Aux_Path = \"http://srv/VaultService|svc|rep:12\"\r\n; comment\r\n[$/Bad]\r\nSCC_Aux_Path = srv|svc|rep:x\r\n");
        mssccprj scc = new mssccprj(path);
        Assert.False(scc.Valid);     // the '"' and '{' lines are neither sections nor pairs

        // SCC_Aux_Path is split on '|': the first part is the service path, and the number after
        // the colon in the last part is the repository id, so "rep:12" gives 12.
        path = Write("b.vssscc", "[$/Proj]\r\nSCC_Aux_Path = http://srv|svc|rep:12\r\n; comment\r\n[$/Bad]\r\nSCC_Aux_Path = srv|svc|rep:x\r\n");
        scc = new mssccprj(path);
        Assert.True(scc.Valid);
        int id;
        Assert.True(scc.getRepositoryId("$/Proj", out id));
        Assert.Equal(12, id);
        string svc;
        Assert.True(scc.getServicePath("$/Proj", out svc));
        Assert.Equal("http://srv", svc);
        // "rep:x" has no number after the colon, so the lookup fails and id comes back as -1.
        Assert.False(scc.getRepositoryId("$/Bad", out id));
        Assert.Equal(-1, id);
        Assert.False(scc.getRepositoryId("$/None", out id));
        // A section without SCC_Aux_Path gives false for both the repository id and the service
        // path.
        scc = new mssccprj(Write("c.vssscc", "[$/NoAux]\r\nSCC_Project_Name = x\r\n"));
        Assert.False(scc.getRepositoryId("$/NoAux", out id));
        Assert.False(scc.getServicePath("$/NoAux", out svc));
    }

    [Fact]
    public void RebindSolution_BindsEachProject_AndReplacesTheMsscciSection()
    {
        string dir = _dir;
        Directory.CreateDirectory(Path.Combine(dir, "A"));
        File.WriteAllText(Path.Combine(dir, "A", "A.csproj"), "<Project xmlns=\"" + MsBuildNs + "\"><PropertyGroup><AssemblyName>A</AssemblyName>" +
            "<SccProjectName>SAK</SccProjectName><SccLocalPath>SAK</SccLocalPath><SccAuxPath>SAK</SccAuxPath><SccProvider>SAK</SccProvider></PropertyGroup></Project>");
        string sln = Path.Combine(dir, "S.sln");
        File.WriteAllLines(sln, new string[] {
            "Microsoft Visual Studio Solution File, Format Version 9.00",
            "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"A\", \"A/A.csproj\", \"{153F8205-A4BD-4298-A4A7-C42DEC1292DD}\"",
            "EndProject",
            "Global",
            "\tGlobalSection(SourceCodeControl) = preSolution",
            "\t\tSccNumberOfProjects = 1",
            "\t\tSccProjectUniqueName0 = A/A.csproj",
            "\tEndGlobalSection",
            "EndGlobal" });

        ArrayList errors = new ArrayList();
        // False as the fifth argument writes the solution and its projects in place.
        Program.RebindSolution(sln, "http://srv/VaultService", 3, "abc", false, errors);

        Assert.Empty(errors);
        string strSln = File.ReadAllText(sln);
        // The old SourceCodeControl section is removed completely and replaced by a section named
        // after util.PersistenceKey() that holds the new local path.
        Assert.DoesNotContain("SourceCodeControl", strSln);
        Assert.Contains("GlobalSection(" + util.PersistenceKey() + ")", strSln);
        Assert.Contains("SccLocalPath = 3~abc", strSln);
        string strPrj = File.ReadAllText(Path.Combine(dir, "A", "A.csproj"));
        Assert.Contains("<SccAuxPath>http://srv/VaultService</SccAuxPath>", strPrj);
    }

    [Fact]
    public void RebindSolution_OfAProjectFile_RebindsItAsAProjectWithoutAnError()
    {
        // The admin site's Rebind page hands each listed .csproj to RebindSolution as well.
        string path = Write("P.csproj", CsProj("<SccProjectName>P</SccProjectName><SccAuxPath>http://old/VaultService</SccAuxPath>"));
        ArrayList errors = new ArrayList();
        // Passing true writes only path + ".test"; the input keeps its old service path.
        Program.RebindSolution(path, "http://srv/VaultService", 3, "abc", true, errors);

        Assert.Empty(errors);
        Assert.Contains("<SccAuxPath>http://srv/VaultService</SccAuxPath>", File.ReadAllText(path + ".test"));
        // a real rebind after the test one writes the input itself
        Program.RebindSolution(path, "http://srv/VaultService", 3, "abc", false, errors);
        Assert.Contains("<SccAuxPath>http://srv/VaultService</SccAuxPath>", File.ReadAllText(path));
    }

    [Fact]
    public void Main_WithTest_WritesTestCopiesBoundToTheServerOfTheMsscciFile()
    {
        string sln = Write("S.sln", "Microsoft Visual Studio Solution File, Format Version 9.00\r\n" +
            "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"A\", \"A.csproj\", \"{153F8205-A4BD-4298-A4A7-C42DEC1292DD}\"\r\nEndProject\r\n" +
            "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"B\", \"B.csproj\", \"{253F8205-A4BD-4298-A4A7-C42DEC1292DD}\"\r\nEndProject\r\nGlobal\r\nEndGlobal\r\n");
        string bound = CsProj("<SccProjectName>SAK</SccProjectName><SccLocalPath>SAK</SccLocalPath><SccAuxPath>SAK</SccAuxPath><SccProvider>SAK</SccProvider>");
        Write("A.csproj", bound);
        Write("B.csproj", bound);
        // An mssccprj.scc file next to the solution supplies the server for the [S.sln] section;
        // "Repo:4" gives repository id 4.
        Write("mssccprj.scc", "SCC = This is a Source Code Control file\r\n[S.sln]\r\nSCC_Aux_Path = http://srv/VaultService|VaultService|Repo:4\r\n");

        Program.Main(new string[] { "-t", "-u", "admin", "-p", "pw", sln });

        // Main reports through Environment.ExitCode; 0 means every project was rebound.
        Assert.Equal(0, Environment.ExitCode);
        // Under -t the inputs stay as they were, and B's output carries id 4 with nothing after
        // the tilde.
        Assert.Equal(bound, File.ReadAllText(Path.Combine(_dir, "B.csproj")));
        Assert.Contains("<SccLocalPath>4~</SccLocalPath>", File.ReadAllText(Path.Combine(_dir, "B.csproj.test")));
        Assert.Contains("SccAuxPath = http://srv/VaultService", File.ReadAllText(sln + ".test"));
    }

    [Fact]
    public void Main_BindsToThePluginTheOptionNames()
    {
        string sln = Write("S.sln", "Microsoft Visual Studio Solution File, Format Version 9.00\r\n" +
            "Project(\"{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}\") = \"C\", \"C.vcproj\", \"{253F8205-A4BD-4298-A4A7-C42DEC1292DD}\"\r\nEndProject\r\nGlobal\r\nEndGlobal\r\n");
        string vcproj = Write("C.vcproj", "<VisualStudioProject Name=\"C\" SccProjectName=\"SAK\" SccAuxPath=\"SAK\" SccLocalPath=\"SAK\" SccProvider=\"SAK\"/>");
        Write("mssccprj.scc", "[S.sln]\r\nSCC_Aux_Path = http://srv/VaultService|VaultService|Repo:4\r\n");

        // The .test output is deleted between the runs because an existing output would otherwise
        // be kept, and the -v run would not replace it.
        Program.Main(new string[] { "-t", "-f", sln });
        string strFortress = File.ReadAllText(sln + ".test");
        File.Delete(sln + ".test");
        Program.Main(new string[] { "-t", "-v", sln });

        string strVault = File.ReadAllText(sln + ".test");
        // -f and -v write differently named solution sections with different SccPackage values.
        Assert.Contains("GlobalSection(VaultVsipSolution-v1)", strFortress);
        Assert.Contains("SccPackage = {7BE9CE03-56BF-4682-9C06-78C68B134B30}", strFortress);
        Assert.Contains("GlobalSection(VaultVsipSolution-v2)", strVault);
        Assert.Contains("SccPackage = {1EA47954-8515-402d-82D9-B5C332120A8D}", strVault);

        // In place, rebinding to the other plugin leaves one section, and -r alone (a new run
        // starts with -v's key) removes a -f binding from the solution and the project.
        util.OutputFileSuffix = "";
        // The suffix left by the -t runs is cleared, so these runs write S.sln and C.vcproj in
        // place.
        Program.Main(new string[] { "-v", sln });
        Program.Main(new string[] { "-f", sln });
        string strRebound = File.ReadAllText(sln);
        Program.s_modeBrander = Brander.Mode.Vault;
        Program.Main(new string[] { "-r", sln });
        Assert.Contains("GlobalSection(VaultVsipSolution-v1)", strRebound);
        Assert.DoesNotContain("VaultVsipSolution-v2", strRebound);
        Assert.DoesNotContain("VaultVsipSolution", File.ReadAllText(sln));
        // -r also removed the vcproj's SccProvider root attribute, not only the solution section.
        Assert.False(LoadRoot(vcproj).HasAttribute("SccProvider"));
        Assert.Equal(0, Environment.ExitCode);
    }

    [Fact]
    public void Main_ReportsAMissingSolution()
    {
        // Asking for a solution that does not exist makes Main fail without throwing.
        Program.Main(new string[] { "-t", Path.Combine(_dir, "Missing.sln") });

        Assert.Equal(1, Environment.ExitCode);
        // ExitCode is process-wide; it is reset so later tests that expect 0 are not affected.
        Environment.ExitCode = 0;
        Assert.Contains(util.Errors.ToArray(), e => ((string)e).Contains("Error reading solution file"));
    }
}
