/*
 * Writes text to a temp file, runs IndexServiceProcessWorkerThread.ParseFileContents on it, and
 * checks the per-line entries in the bucket's XML: the line number, the length, the text and a
 * hash of the line split into four attributes. The expected hash is worked out here in the same
 * way for each line, so any change in how lines are split or hashed shows up as a mismatch.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using VaultClientOperationsLib;
using VaultIndexService;
using VaultLib;
using Xunit;

public class ParseFileContentsTests : IDisposable
{
	private readonly string _strFolder = Path.Combine(Path.GetTempPath(), "vis-parse-" + Guid.NewGuid().ToString("N"));
	private readonly VaultIndexManager _vim = new VaultIndexManager(null, Path.GetTempPath(), 1024 * 1024, null);
	private readonly VaultClientRepository _rep = new VaultClientRepository();

	public ParseFileContentsTests()
	{
		Directory.CreateDirectory(_strFolder);
	}

	public void Dispose()
	{
		Directory.Delete(_strFolder, true);
	}

	private bool Parse(string strContent, out ParsedFileBucket bucket)
	{
		string strFile = Path.Combine(_strFolder, "f.txt");
		// With no byte order mark, the file holds only the text's bytes.
		File.WriteAllText(strFile, strContent, new UTF8Encoding(false));
		VaultClientFile f = new VaultClientFile();
		f.ID = 7;
		f.ObjVerID = 70;
		f.Version = 3;
		f.Name = "f.txt";
		// The buffer holds 16384 chars and is passed by ref together with the bucket; the
		// long-line test writes a line far longer than this buffer.
		char[] buf = new char[16384];
		bucket = new ParsedFileBucket();
		return IndexServiceProcessWorkerThread.ParseFileContents(_vim, false, 1, 5, null, _rep, f, strFile, ref buf, ref bucket);
	}

	private static string LineHashAttributes(string strLine)
	{
		long[] arValues;
		// The hash covers the line's UTF-16 bytes, and its 32 bytes become four Int64 values,
		// written as attributes a to d.
		Misc.ConvertSHA256BufferToSqlInt64s(new SHA256Managed().ComputeHash(Encoding.Unicode.GetBytes(strLine)), out arValues);
		return string.Format("a=\"{0}\" b=\"{1}\" c=\"{2}\" d=\"{3}\"", arValues[0], arValues[1], arValues[2], arValues[3]);
	}

	[Fact]
	public void TextFileGivesOneHashedEntryPerLineForEveryKindOfLineBreak()
	{
		ParsedFileBucket bucket;
		// "\r\n" counts as one break and a lone "\r" as one, while "\n\r" counts as two.
		Assert.True(Parse("alpha\r\nbeta\n\rgamma\rdelta", out bucket));

		string strXml = bucket.ToXml();
		Assert.Contains("<l n=\"1\" " + LineHashAttributes("alpha") + " l=\"5\"><v><![CDATA[alpha]]>", strXml);
		Assert.Contains("<l n=\"2\" " + LineHashAttributes("beta") + " l=\"4\">", strXml);
		// "\n\r" is two breaks: line 3 is empty
		Assert.Contains("<l n=\"3\" " + LineHashAttributes(string.Empty) + " l=\"0\">", strXml);
		Assert.Contains("<l n=\"4\" " + LineHashAttributes("gamma") + " l=\"5\">", strXml);
		// the last line has no break
		Assert.Contains("<l n=\"5\" " + LineHashAttributes("delta") + " l=\"5\">", strXml);
		Assert.DoesNotContain("<l n=\"6\"", strXml);
	}

	[Fact]
	public void LineLongerThanTheReadBufferIsKeptWhole()
	{
		string strLong = new string('x', 40000);
		ParsedFileBucket bucket;
		Assert.True(Parse("first\n" + strLong + "\nlast\n", out bucket));

		string strXml = bucket.ToXml();
		// The 40000-char line spans three reads of the 16384-char buffer but still gives a single
		// entry of length 40000.
		Assert.Contains("<l n=\"2\" " + LineHashAttributes(strLong) + " l=\"40000\">", strXml);
		Assert.Contains("<l n=\"3\" " + LineHashAttributes("last") + " l=\"4\">", strXml);
	}

	[Fact]
	public void FileWithANulInsideIsNotIndexedButATrailingNulIs()
	{
		ParsedFileBucket bucket;
		Assert.False(Parse("abc\0def\n", out bucket));
		Assert.True(Parse("abc\ndef\0", out bucket));
		Assert.Contains("<l n=\"2\" " + LineHashAttributes("def") + " l=\"3\">", bucket.ToXml());
	}

	[Fact]
	public void MissingFileIsNotIndexed()
	{
		VaultClientFile f = new VaultClientFile();
		f.Name = "gone.txt";
		char[] buf = new char[16384];
		ParsedFileBucket bucket = new ParsedFileBucket();
		Assert.False(IndexServiceProcessWorkerThread.ParseFileContents(_vim, false, 1, 5, null, _rep, f, Path.Combine(_strFolder, "gone.txt"), ref buf, ref bucket));
		// A file that cannot be read adds nothing to the bucket.
		Assert.Equal(0, bucket.GetFileCountInBucket());
	}
}
