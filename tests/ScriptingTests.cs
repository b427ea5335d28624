using System;
using System.Collections.Generic;
using System.IO;
using Scripting;
using Path = System.IO.Path;
using Xunit;

namespace Tests
{
	[Collection("Scripting console")]
	public class ScriptingTests
	{
		private class Capture : Scripting.Console.View
		{
			public List<string> Lines = new List<string>();
			public override void Update(bool cleared, List<string> newLines)
			{
				if (cleared)
					Lines.Clear();
				Lines.AddRange(newLines);
			}
		}

		private static List<string> Run(string text, out Value result)
		{
			Capture capture = new Capture();
			Scripting.Console.Clear();
			Scripting.Console.AddView(capture);
			try
			{
				using (Script script = new Script())
				{
					script.Compile(new TokenReader(new Scripting.String(text)));
					try { result = script.RunFunction("main"); }
					finally { Scripting.Console.UpdateViews(); }
				}
				return capture.Lines;
			}
			finally { Scripting.Console.RemoveView(capture); }
		}

		[Fact]
		public void ArithmeticStringsAndAUserFunction()
		{
			var lines = Run("int add(int a, int b)\n{\n\treturn a + b;\n}\nint main()\n{\n\tint x = add(2, 3) * 4;\n\tWriteConsoleLine(\"x=\" + CastToString(x));\n\treturn x;\n}\n", out Value result);
			Assert.Equal(new[] { "x=20" }, lines);
			Assert.Equal(20, ((Int)result).Value);
		}

		[Fact]
		public void LoopsAndConditions()
		{
			var lines = Run(@"int main()
{
	int sum = 0;
	for (int i = 1; i <= 10; i++)
	{
		if (i % 2 == 0) sum += i;
		else if (i == 5) continue;
		else sum -= 1;
	}
	int n = 0;
	while (n < 3) n++;
	int m = 10;
	do { m--; if (m == 7) break; } while (m > 0);
	WriteConsoleLine(""sum="" + CastToString(sum) + "" n="" + CastToString(n) + "" m="" + CastToString(m));
	return sum;
}
", out Value result);
			Assert.Equal(new[] { "sum=26 n=3 m=7" }, lines);
		}

		[Fact]
		public void Arrays()
		{
			var lines = Run(@"int main()
{
	int a[] = {3, 1, 4, 1, 5};
	int b[3];
	int total = 0;
	for (int i = 0; i < GetArrayLength(a); i++) total += a[i];
	b[2] = a[4] * 2;
	AddArrayElement(b, 9);
	WriteConsoleLine(""total="" + CastToString(total) + "" len="" + CastToString(GetArrayLength(b)) + "" b2="" + CastToString(b[2]) + "" b3="" + CastToString(b[3]));
	return total;
}
", out Value result);
			Assert.Equal(new[] { "total=14 len=4 b2=10 b3=9" }, lines);
		}

		[Fact]
		public void StringMathAndTimeBuiltIns()
		{
			var lines = Run(@"int main()
{
	string u = StringToUpper(StringTrim(""  Hello World  ""));
	WriteConsoleLine(StringReplace(u, ""WORLD"", ""there"") + "" "" + CastToString(StringLength(u)) + "" "" + CastToString(StringIndexOf(u, ""WORLD"")));
	string parts[];
	parts = StringSplit(""a,b,c"", ',');
	WriteConsoleLine(CastToString(GetArrayLength(parts)) + parts[1] + "" "" + FormatString2(""{0}-{1}"", 7, ""x""));
	WriteConsoleLine(CastToString(sqrt(16.0)) + "" "" + CastToString(pow(2.0, 10.0)) + "" "" + CastToString(round(PI, 2)) + "" "" + CastToString(max(3, 9)) + "" "" + CastToString(abs(-4)));
	DateTime d = CastToDateTime(""2021-03-04T05:06:07.000"");
	DateTime d2 = CastToDateTime(""2021-03-04T05:06:09.500"");
	WriteConsoleLine(CastToString(GetDateTimeYear(d)) + ""/"" + CastToString(GetDateTimeMonth(d)) + "" "" + CastToString(GetTimeSpanTotalMilliseconds(SubtractDateTimes(d2, d))));
	return 0;
}
", out Value result);
			Assert.Equal(new[] { "HELLO there 11 6", "3b 7-x", "4 1024 3.14 9 4", "2021/3 2500" }, lines);
		}

		[Fact]
		public void XmlIsBuiltClonedAndQueried()
		{
			var lines = Run(@"int main()
{
	int xml = NewXml(""Config"");
	WriteXmlString(xml, ""Config/Network/Address"", ""10.77.0.2"");
	WriteXmlInt(xml, ""Config/Network/Port"", 8080);
	int item = NewXmlNode(""Item"", ""first"");
	AddXmlAttribute(item, ""id"", ""7"");
	AddXmlChild(GetXmlRoot(xml), item);
	int copy = CloneXml(xml);
	WriteXmlString(copy, ""Config/Network/Address"", ""changed"");
	int xml2 = ReadXmlText(WriteXmlText(xml, false));
	int child = GetXmlChild(GetXmlRoot(xml2), ""Item"");
	WriteConsoleLine(GetXmlString(xml2, ""Config/Network/Address"", ""none"") + "" "" + CastToString(GetXmlInt(xml2, ""Config/Network/Port"", 0) + 1) + "" "" + GetXmlValue(child) + "" "" + GetXmlAttribute(child, ""id"", ""?"") + "" "" + GetXmlString(xml2, ""Config/Missing"", ""none""));
	WriteConsoleLine(GetXmlString(copy, ""Config/Network/Address"", ""none"") + "" "" + GetXmlString(xml, ""Config/Network/Address"", ""none""));
	ReleaseXml(copy); ReleaseXml(xml2); ReleaseXml(xml);
	return 0;
}
", out Value result);
			Assert.Equal(new[] { "10.77.0.2 8081 first 7 none", "changed 10.77.0.2" }, lines);
		}

		[Fact]
		public void IniAndCsvFilesAreWrittenAndReadBack()
		{
			string dir = Path.Combine(Path.GetTempPath(), "script-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				var lines = Run(@"int main()
{
	string dir = ""@DIR@"";
	string ini = dir + ""/settings.ini"";
	WriteTextFileLine(ini, ""[Camera]"");
	WriteTextFileLine(ini, ""Address = 10.77.0.3"");
	int h = OpenIniFile(ini);
	WriteConsoleLine(GetIniFileSetting(h, ""Camera"", ""Address"") + "":"" + GetIniFileSetting(h, ""Camera"", ""Missing"") + ""."");
	CloseIniFile(h);
	int csv = NewCsvFile(';');
	SetCsvFileStringAt(csv, 1, 1, ""name""); SetCsvFileStringAt(csv, 1, 2, ""port"");
	SetCsvFileStringAt(csv, 2, 1, ""cam1""); SetCsvFileStringAt(csv, 2, 2, ""8080"");
	SetCsvFileStringAt(csv, 3, 1, ""cam2""); SetCsvFileStringAt(csv, 3, 2, ""554"");
	int err = WriteCsvFile(csv, dir + ""/table.csv"");
	CloseCsvFile(csv);
	int r = OpenCsvFile(dir + ""/table.csv"", true);
	WriteConsoleLine(CastToString(err) + "" "" + CastToString(GetCsvFileLineCount(r)) + "" "" + GetCsvFileStringAt(r, 2, 1) + ""="" + GetCsvFileStringAt(r, 2, 2));
	CloseCsvFile(r);
	WriteConsoleLine(CastToString(OpenIniFile(dir + ""/nothere.ini"") == FileNotFound));
	return 0;
}
".Replace("@DIR@", dir.Replace("\\", "/")), out Value result);
				Assert.Equal(new[] { "10.77.0.3:.", "0 2 cam2=554", "True" }, lines);
				Assert.True(File.Exists(Path.Combine(dir, "table.csv")));
			}
			finally { Directory.Delete(dir, true); }
		}

		[Fact]
		public void ALooserOperatorAfterATighterOneAppliesLast()
		{
			var lines = Run("int main()\n{\n\tint a = 1 - 2 * 3 + 4;\n\tWriteConsoleLine(CastToString(a) + \" \" + CastToString(10 / 2 - 3 * 2 + 1));\n\treturn a;\n}\n", out Value result);
			Assert.Equal(new[] { "-1 0" }, lines);
			Assert.Equal(-1, ((Int)result).Value);
			Assert.Equal("-1", new Expression(new TokenReader("1 - 2 * 3 + 4", TokenReader.Modes.Values)).Evaluate(BaseContainer.TheOne).ToString());
		}

		[Fact]
		public void EqualDoublesAndFloatsCompareEqual()
		{
			var lines = Run("int main()\n{\n\tdouble d = 1.5;\n\tfloat f = 2.5;\n\tWriteConsoleLine(CastToString(d == 1.5) + \" \" + CastToString(f == 2.5));\n\treturn 0;\n}\n", out Value _);
			Assert.Equal(new[] { "True True" }, lines);
		}

		[Fact]
		public void ACsvFileWithoutATrailingNewlineKeepsItsLastLine()
		{
			string file = Path.Combine(Path.GetTempPath(), "script-" + Guid.NewGuid().ToString("N") + ".csv");
			File.WriteAllText(file, "name,port\r\ncam1,8080\r\ncam2,554");
			try
			{
				CsvFile csv = new CsvFile();
				Assert.Null(csv.ReadFile(file, true));
				Assert.Equal(2, csv.GetLineCount());
				Assert.Equal("554", csv.GetStringAt(2, 2));
			}
			finally { File.Delete(file); }
		}

		[Fact]
		public void ASyntaxErrorReportsItsLine()
		{
			var error = Assert.Throws<ScriptingException>(() => Run("int main()\n{\n\tint x = 1;\n\tx = x + ;\n\treturn x;\n}\n", out Value _));
			Assert.Equal(4, error.StringReader.Line);
			Assert.StartsWith("Line 4,", error.Message);
			var unknown = Assert.Throws<ScriptingException>(() => Run("int main()\n{\n\tfoo(1);\n\treturn 0;\n}\n", out Value _));
			Assert.Contains("unknown identifier \"foo\"", unknown.Message);
		}

		[Fact]
		public void ARuntimeErrorStopsTheRunWithItsMessage()
		{
			Capture capture = new Capture();
			Scripting.Console.Clear();
			Scripting.Console.AddView(capture);
			try
			{
				using (Script script = new Script())
				{
					script.Compile(new TokenReader(new Scripting.String("int main()\n{\n\tWriteConsoleLine(\"before\");\n\tint x = 10 / 0;\n\tWriteConsoleLine(\"after\");\n\treturn 0;\n}\n")));
					Assert.Throws<DivideByZeroException>(() => script.RunFunction("main"));
					Scripting.Console.UpdateViews();
					Assert.Equal(new[] { "before" }, capture.Lines);
				}
				using (Script script = new Script())
				{
					script.Compile(new TokenReader(new Scripting.String("int main()\n{\n\tGetXmlRoot(99);\n\treturn 0;\n}\n")));
					var error = Assert.Throws<ScriptingException>(() => script.RunFunction("main"));
					Assert.Contains("Invalid Xml handle '99'", error.Message);
				}
			}
			finally { Scripting.Console.RemoveView(capture); }
		}

		[Fact]
		public void AnHttpPutToAClosedPortReturnsItsExceptionText()
		{
			var lines = Run("int main()\n{\n\tWriteConsoleLine(HttpPut(\"127.0.0.1\", 1, \"\", \"\", \"/x\", \"body\"));\n\treturn 0;\n}\n", out Value _);
			Assert.StartsWith("Exception: ", Assert.Single(lines));
		}
	}
}
