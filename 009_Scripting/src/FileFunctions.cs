/*
 * Exposes file access to scripts as built-in functions: error-code constants, whole-file text
 * reading, appending a line, and handle-based access to ini and CSV files. AddTo registers one
 * instance of each nested Function class with a container. Each GetValue pops its arguments off
 * the EvaluatorStack in reverse order, last argument first, and returns a Value. Open and New
 * functions register an IniFile or CsvFile with the running script's ResourceManager and return
 * its int handle. The other handle functions look the handle up with Find, check the resource's
 * type with "as", and return a default value when it does not match. Failures come back as the
 * negative Errors codes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Obnenex;

namespace Scripting
{
    public class FileFunctions
    {
        /// <summary>
        /// Makes every function below callable by name in the given container; a new function class
        /// has to be added here to be reachable from scripts.
        /// </summary>
        static public void AddTo(Container container)
        {
            container.AddIdentifier(new FileNotFound());
            container.AddIdentifier(new InvalidHandle());
            container.AddIdentifier(new ReadFailed());
            container.AddIdentifier(new WriteFailed());
            container.AddIdentifier(new ReadTextFile());
            container.AddIdentifier(new WriteTextFileLine());
            container.AddIdentifier(new OpenIniFile());
            container.AddIdentifier(new CloseIniFile());
            container.AddIdentifier(new GetIniFileSetting());
            container.AddIdentifier(new OpenCsvFile());
            container.AddIdentifier(new CloseCsvFile());
            container.AddIdentifier(new HasCsvFileHeader());
            container.AddIdentifier(new GetCsvFileLineCount());
            container.AddIdentifier(new GetCsvFileColCount());
            container.AddIdentifier(new GetCsvFileStringAt());
            container.AddIdentifier(new NewCsvFile());
            container.AddIdentifier(new SetCsvFileStringAt());
            container.AddIdentifier(new WriteCsvFile());
        }

        /// <summary>
        /// Gives scripts the FileNotFound code so they can compare results against it instead of
        /// using the raw number.
        /// </summary>
        public class FileNotFound : Function
        {
            public FileNotFound()
                : base("FileNotFound", Value.Types.Int)
            {
            }
            /// <summary>
            /// Returns true because GetValue yields the same code on every call.
            /// </summary>
            public override bool IsConstant()
            {
                return true;
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                return new Int((int)Errors.FileNotFound);
            }
        }

        /// <summary>
        /// Gives scripts the InvalidHandle code, which WriteCsvFile returns for an unknown or
        /// non-CSV handle.
        /// </summary>
        public class InvalidHandle : Function
        {
            public InvalidHandle()
                : base("InvalidHandle", Value.Types.Int)
            {
            }
            public override bool IsConstant()
            {
                return true;
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                return new Int((int)Errors.InvalidHandle);
            }
        }

        /// <summary>
        /// Gives scripts the ReadFailed code, returned when a read fails for a reason other than a
        /// missing file.
        /// </summary>
        public class ReadFailed : Function
        {
            public ReadFailed()
                : base("ReadFailed", Value.Types.Int)
            {
            }
            public override bool IsConstant()
            {
                return true;
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                return new Int((int)Errors.ReadFailed);
            }
        }

        /// <summary>
        /// Gives scripts the WriteFailed code, returned by WriteCsvFile when the file cannot be
        /// opened or a line cannot be written.
        /// </summary>
        public class WriteFailed : Function
        {
            public WriteFailed()
                : base("WriteFailed", Value.Types.Int)
            {
            }
            public override bool IsConstant()
            {
                return true;
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                return new Int((int)Errors.WriteFailed);
            }
        }

        /// <summary>
        /// Returns a whole text file as a list of its lines, one String per line.
        /// </summary>
        public class ReadTextFile : Function
        {
            public ReadTextFile()
                : base("ReadTextFile", Value.Types.Int)
            {
            }
            public override int ArgumentCount
            {
                get { return 1; }
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                // The path is used as given, not resolved against the script's location.
                string filepath = stack.PopString().Value;
                try
                {
                    string[] lines;
                    lines = File.ReadAllLines(filepath);
                    // The list holds String elements; the declared return type stays Int, so
                    // callers must check what they got, as the description explains.
                    ValueList vlist = new ValueList(Value.Types.String, 0, null);
                    foreach (string line in lines)
                    {
                        vlist.AddElement(new String(line));
                    }
                    return vlist;
                }
                catch (Exception e)
                {
                    Errors err = Errors.ReadFailed;
                    // Only FileNotFoundException maps to FileNotFound; a missing directory or a
                    // denied access is reported as ReadFailed.
                    if (e is FileNotFoundException)
                    {
                        err = Errors.FileNotFound;
                    }
                    // On failure the result is an Int error code instead of a list.
                    return new Int((int)err);
                }
            }
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this,
                     "Read the text file and return contents as string.\n" +
                     "The function returns string[]; because of current syntax constraints this cannot be formally stated,\n" +
                     "but you must treat the function result as an array of strings, not as a string.\n" +
                     "You might also get Int ReadFailed or FileNotFound, these are negative numbers.",
                     new List<FunctionDescription.Parameter>()
                     {
                         new FunctionDescription.Parameter("filename", Value.Types.String, "Filename", "", Value.Types.Invalid),
                     },
                     new FunctionDescription.Parameter("error", this.Type, "the resulting error code, OK for success", "", Value.Types.Invalid)
                        );
                }
            }
        }

        /// <summary>
        /// Appends one line to a text file, creating the file if it does not exist.
        /// </summary>
        public class WriteTextFileLine : Function
        {
            public WriteTextFileLine()
                : base("WriteTextFileLine", Value.Types.Void)
            {
            }
            public override int ArgumentCount
            {
                get { return 2; }
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                // The line is popped first because it is the second argument; the filename comes
                // off the stack next.
                string s = stack.PopString().Value;
                string filepath = stack.PopString().Value;
                StreamWriter sw = null;
                try
                {
                    // File.AppendText opens the file for appending, so repeated calls add lines
                    // after the existing text.
                    sw = File.AppendText(filepath);
                    sw.WriteLine(s);
                }
                catch (Exception)
                {
                }
                // If opening failed, sw is still null and these calls throw; the empty catches
                // absorb that, so the function returns Void whatever happened.
                try
                {
                    sw.Close();
                }
                catch (Exception)
                {
                }
                try
                {
                    sw.Dispose();
                }
                catch (Exception)
                {
                }
                return new Void();
            }
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this,
                     "Write the line to the given text file.\n",
                     new List<FunctionDescription.Parameter>()
                     {
                         new FunctionDescription.Parameter("filename", Value.Types.String, "Filename", "", Value.Types.Invalid),
                         new FunctionDescription.Parameter("line", Value.Types.String, "Line", "", Value.Types.Invalid),
                     },
                     new FunctionDescription.Parameter("", this.Type, "", "", Value.Types.Invalid)
                        );
                }
            }
        }

        /// <summary>
        /// Reads an ini file into an IniFile and hands the script a handle to it.
        /// </summary>
        public class OpenIniFile : Function
        {
            public OpenIniFile()
                : base("OpenIniFile", Value.Types.Int)
            {
            }
            public override int ArgumentCount
            {
                get { return 1; }
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                // The filename is used as given; unlike OpenCsvFile it is not resolved against the
                // script's path.
                string filename = stack.PopString().Value;
                IniFile ini = new IniFile();
                // IniFile.ReadFile reports failure by returning a non-null exception.
                Exception ex = ini.ReadFile(filename);
                if (ex == null)
                {
                    // Only a successful read registers the IniFile, so a failed open leaves
                    // nothing for the script to close.
                    return new Int(stack.Parent.Script.ResourceManager.Register(ini));
                }
                Errors err = Errors.ReadFailed;
                // A FileNotFoundException maps to FileNotFound, any other exception to ReadFailed.
                if (ex is FileNotFoundException)
                {
                    err = Errors.FileNotFound;
                }
                return new Int((int)err);
            }
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this,
                     "Read the given ini file and return a positive int handle for the ini file.\n" +
                     "You might also get Int ReadFailed or FileNotFound, these are negative numbers.\n" +
                     "After using the ini file, CloseIniFile() it.",
                     new List<FunctionDescription.Parameter>()
                     {
                         new FunctionDescription.Parameter("filename", Value.Types.String, "Filename", "", Value.Types.Invalid),
                     },
                     new FunctionDescription.Parameter("iniFile", this.Type, "(handle for) the ini file", "", Value.Types.Invalid)
                        );
                }
            }
        }

        /// <summary>
        /// Releases an ini file handle from the script's resource manager.
        /// </summary>
        public class CloseIniFile : Function
        {
            public CloseIniFile()
                : base("CloseIniFile", Value.Types.Void)
            {
            }
            public override int ArgumentCount
            {
                get { return 1; }
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                int hIni = stack.PopInt().Value;
                Resource res = stack.Parent.Script.ResourceManager.Find(hIni);
                IniFile ini = res as IniFile;
                // The handle is unregistered only if it refers to an IniFile, so passing a CSV
                // handle or an unknown number does nothing.
                if (ini != null)
                {
                    stack.Parent.Script.ResourceManager.Unregister(hIni);
                }
                return new Void();
            }
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this,
                     "Close the previously opened ini file.",
                     new List<FunctionDescription.Parameter>()
                     {
                         new FunctionDescription.Parameter("iniFile", Value.Types.Int, "(Handle for) ini file", "", Value.Types.Invalid),
                     },
                     new FunctionDescription.Parameter("", this.Type, "", "", Value.Types.Invalid)
                        );
                }
            }
        }

        /// <summary>
        /// Looks up one key within one group of an opened ini file.
        /// </summary>
        public class GetIniFileSetting : Function
        {
            public GetIniFileSetting()
                : base("GetIniFileSetting", Value.Types.String)
            {
            }
            public override int ArgumentCount
            {
                get { return 3; }
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                // Arguments come off the stack in reverse: key, then group, then the handle.
                string key = stack.PopString().Value;
                string group = stack.PopString().Value;
                int hIni = stack.PopInt().Value;
                string s = null;
                Resource res = stack.Parent.Script.ResourceManager.Find(hIni);
                IniFile ini = res as IniFile;
                if (ini != null)
                {
                    s = ini.GetSetting(group, key);
                }
                // A missing key and an invalid handle both give an empty string, so the script
                // cannot tell them apart from an empty value.
                if (s == null)
                {
                    s = "";
                }
                return new String(s);
            }
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this,
                     "Get the given setting from the ini file.",
                     new List<FunctionDescription.Parameter>()
                     {
                         new FunctionDescription.Parameter("iniFile", Value.Types.Int, "(Handle for) ini file", "", Value.Types.Invalid),
                         new FunctionDescription.Parameter("group", Value.Types.String, "[GroupName]", "", Value.Types.Invalid),
                         new FunctionDescription.Parameter("key", Value.Types.String, "KeyName=value", "", Value.Types.Invalid),
                     },
                     new FunctionDescription.Parameter("value", this.Type, "key value, or empty string if not found", "", Value.Types.Invalid)
                        );
                }
            }
        }

        /// <summary>
        /// Parses a CSV file into a CsvFile and returns a handle for it.
        /// </summary>
        public class OpenCsvFile : Function
        {
            public OpenCsvFile()
                : base("OpenCsvFile", Value.Types.Int)
            {
            }
            public override int ArgumentCount
            {
                get { return 2; }
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                // hasHeader is the second argument and so is popped before the filename.
                bool hasHeader = stack.PopBool().Value;
                string filename = stack.PopString().Value;
                // The filename is resolved with Obnenex.Path against the running script's
                // Filename, so a relative name points next to the script.
                filename = new Obnenex.Path(stack.Parent.Script.Filename).NewPath(filename).GetPath();
                CsvFile csv = new CsvFile();
                // ReadFile catches parse errors as well, so a malformed file (e.g. a quote inside
                // an unquoted field) comes back as ReadFailed and the CsvFile is dropped.
                Exception ex = csv.ReadFile(filename, hasHeader);
                if (ex == null)
                {
                    // Only a successful parse is registered; on failure there is no handle to
                    // close.
                    return new Int(stack.Parent.Script.ResourceManager.Register(csv));
                }
                Errors err = Errors.ReadFailed;
                if (ex is FileNotFoundException)
                {
                    // A missing file surfaces from the StreamReader as FileNotFoundException and
                    // maps to FileNotFound.
                    err = Errors.FileNotFound;
                }
                return new Int((int)err);
            }
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this,
                     "Read the given csv file and return a positive int handle for the csv file.\n" +
                     "You might also get Int ReadFailed or FileNotFound, these are negative numbers.\n" +
                     "After using the csv file, CloseCsvFile() it.",
                     new List<FunctionDescription.Parameter>()
                     {
                         new FunctionDescription.Parameter("filename", Value.Types.String, "Filename", "", Value.Types.Invalid),
                         new FunctionDescription.Parameter("hasHeader", Value.Types.Bool, "Has header flag", "", Value.Types.Invalid),
                     },
                     new FunctionDescription.Parameter("csvFile", this.Type, "(handle for) the csv file", "", Value.Types.Invalid)
                        );
                }
            }
        }

        /// <summary>
        /// Releases a CSV handle from the script's resource manager.
        /// </summary>
        public class CloseCsvFile : Function
        {
            public CloseCsvFile()
                : base("CloseCsvFile", Value.Types.Void)
            {
            }
            public override int ArgumentCount
            {
                get { return 1; }
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                int hCsv = stack.PopInt().Value;
                Resource res = stack.Parent.Script.ResourceManager.Find(hCsv);
                CsvFile csv = res as CsvFile;
                // Only a handle that refers to a CsvFile is unregistered; anything else is ignored
                // without an error.
                if (csv != null)
                {
                    stack.Parent.Script.ResourceManager.Unregister(hCsv);
                }
                return new Void();
            }
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this,
                     "Close the previously opened csv file.",
                     new List<FunctionDescription.Parameter>()
                     {
                         new FunctionDescription.Parameter("csvFile", Value.Types.Int, "(Handle for) csv file", "", Value.Types.Invalid),
                     },
                     new FunctionDescription.Parameter("", this.Type, "", "", Value.Types.Invalid)
                        );
                }
            }
        }

        /// <summary>
        /// Reports whether the CSV file holds a header row.
        /// </summary>
        public class HasCsvFileHeader : Function
        {
            public HasCsvFileHeader()
                : base("HasCsvFileHeader", Value.Types.Bool)
            {
            }
            public override int ArgumentCount
            {
                get { return 1; }
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                int hCsv = stack.PopInt().Value;
                bool hasHeader = false;
                Resource res = stack.Parent.Script.ResourceManager.Find(hCsv);
                CsvFile csv = res as CsvFile;
                // An invalid or non-CSV handle reports false rather than an error.
                if (csv != null)
                {
                    // True when a header was taken on reading or later created by setting a cell
                    // in row 0.
                    hasHeader = csv.HasHeader();
                }
                return new Bool(hasHeader);
            }
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this,
                     "Find out whether the given csv file has a header row.",
                     new List<FunctionDescription.Parameter>()
                     {
                         new FunctionDescription.Parameter("csvFile", Value.Types.Int, "(Handle for) csv file", "", Value.Types.Invalid),
                     },
                     new FunctionDescription.Parameter("hasHeader", this.Type, "Bool value answering if the csv file has a header", "", Value.Types.Invalid)
                        );
                }
            }
        }

        /// <summary>
        /// Returns the number of data rows, not counting the header.
        /// </summary>
        public class GetCsvFileLineCount : Function
        {
            public GetCsvFileLineCount()
                : base("GetCsvFileLineCount", Value.Types.Int)
            {
            }
            public override int ArgumentCount
            {
                get { return 1; }
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                int hCsv = stack.PopInt().Value;
                int lineCount = 0;
                Resource res = stack.Parent.Script.ResourceManager.Find(hCsv);
                CsvFile csv = res as CsvFile;
                // An invalid handle gives 0, the same as an empty file.
                if (csv != null)
                {
                    lineCount = csv.GetLineCount();
                }
                return new Int(lineCount);
            }
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this,
                     "Get number of information lines in the csv file.",
                     new List<FunctionDescription.Parameter>()
                     {
                         new FunctionDescription.Parameter("csvFile", Value.Types.Int, "(Handle for) csv file", "", Value.Types.Invalid),
                     },
                     new FunctionDescription.Parameter("lineCount", this.Type, "Number of information lines in the csv file", "", Value.Types.Invalid)
                        );
                }
            }
        }

        /// <summary>
        /// Returns the field count of one row; row 0 is the header.
        /// </summary>
        public class GetCsvFileColCount : Function
        {
            public GetCsvFileColCount()
                : base("GetCsvFileColCount", Value.Types.Int)
            {
            }
            public override int ArgumentCount
            {
                get { return 2; }
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                // lineIndex is the last argument and is popped before the handle.
                int lineIndex = stack.PopInt().Value;
                int hCsv = stack.PopInt().Value;
                int colCount = 0;
                Resource res = stack.Parent.Script.ResourceManager.Find(hCsv);
                CsvFile csv = res as CsvFile;
                if (csv != null)
                {
                    // Out-of-range rows, and row 0 without a header, give 0.
                    colCount = csv.GetColCount(lineIndex);
                }
                return new Int(colCount);
            }
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this,
                     "Get number of columns in the given information line in the csv file.",
                     new List<FunctionDescription.Parameter>()
                     {
                         new FunctionDescription.Parameter("csvFile", Value.Types.Int, "(Handle for) csv file", "", Value.Types.Invalid),
                         new FunctionDescription.Parameter("lineIndex", Value.Types.Int, "1-based line index", "", Value.Types.Invalid),
                     },
                     new FunctionDescription.Parameter("colCount", this.Type, "Number of columns in the given information line in the csv file", "", Value.Types.Invalid)
                        );
                }
            }
        }

        /// <summary>
        /// Returns one cell, with the 1-based indexes of CsvFile.GetStringAt.
        /// </summary>
        public class GetCsvFileStringAt : Function
        {
            public GetCsvFileStringAt()
                : base("GetCsvFileStringAt", Value.Types.String)
            {
            }
            public override int ArgumentCount
            {
                get { return 3; }
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                // Arguments come off the stack in reverse: column, row, then handle.
                int colIndex = stack.PopInt().Value;
                int lineIndex = stack.PopInt().Value;
                int hCsv = stack.PopInt().Value;
                string s = null;
                Resource res = stack.Parent.Script.ResourceManager.Find(hCsv);
                CsvFile csv = res as CsvFile;
                if (csv != null)
                {
                    // Column 0 returns the whole row rebuilt as a quoted CSV line rather than one
                    // cell.
                    s = csv.GetStringAt(lineIndex, colIndex);
                }
                // Any miss (bad handle, row or column) yields an empty string, which looks the
                // same as an empty cell.
                if (s == null)
                {
                    s = "";
                }
                return new String(s);
            }
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this,
                     "Get cell contents of given information line and column index in the csv file.",
                     new List<FunctionDescription.Parameter>()
                     {
                         new FunctionDescription.Parameter("csvFile", Value.Types.Int, "(Handle for) csv file", "", Value.Types.Invalid),
                         new FunctionDescription.Parameter("lineIndex", Value.Types.Int, "1-based line index", "", Value.Types.Invalid),
                         new FunctionDescription.Parameter("colIndex", Value.Types.Int, "1-based column index", "", Value.Types.Invalid),
                     },
                     new FunctionDescription.Parameter("cellValue", this.Type, "Cell contents of given given information line and column index in the csv file", "", Value.Types.Invalid)
                        );
                }
            }
        }

        /// <summary>
        /// Creates an empty in-memory CsvFile for a script to fill and write.
        /// </summary>
        public class NewCsvFile : Function
        {
            public NewCsvFile()
                : base("NewCsvFile", Value.Types.Int)
            {
            }
            public override int ArgumentCount
            {
                get { return 1; }
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                char separator = stack.PopChar().Value;
                CsvFile csv = new CsvFile();
                // Passing '\0' keeps the default ',' because the Separator setter ignores it.
                csv.Separator = separator;
                // Nothing is written to disk until WriteCsvFile is called with this handle.
                return new Int(stack.Parent.Script.ResourceManager.Register(csv));
            }
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this,
                     "Creates a new csv file in memory.",
                     new List<FunctionDescription.Parameter>()
                     {
                         new FunctionDescription.Parameter("separator", Value.Types.Char, "the separator to use when writing the csv file", "", Value.Types.Invalid),
                     },
                     new FunctionDescription.Parameter("csvFile", this.Type, "(handle for) the csv file", "", Value.Types.Invalid)
                        );
                }
            }
        }

        /// <summary>
        /// Sets one cell, or a whole row with column 0, growing the table as needed.
        /// </summary>
        public class SetCsvFileStringAt : Function
        {
            public SetCsvFileStringAt()
                : base("SetCsvFileStringAt", Value.Types.Void)
            {
            }
            public override int ArgumentCount
            {
                get { return 4; }
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                // Four arguments come off the stack in reverse: value, column, row, then handle.
                string stringValue = stack.PopString().Value;
                int colIndex = stack.PopInt().Value;
                int lineIndex = stack.PopInt().Value;
                int hCsv = stack.PopInt().Value;
                Resource res = stack.Parent.Script.ResourceManager.Find(hCsv);
                CsvFile csv = res as CsvFile;
                if (csv != null)
                {
                    // An invalid handle makes the call a silent no-op.
                    csv.SetStringAt(lineIndex, colIndex, stringValue);
                }
                return new Void();
            }
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this,
                     "Set cell contents of given information line and column index in the csv file.",
                     new List<FunctionDescription.Parameter>()
                     {
                         new FunctionDescription.Parameter("csvFile", Value.Types.Int, "(Handle for) csv file", "", Value.Types.Invalid),
                         new FunctionDescription.Parameter("lineIndex", Value.Types.Int, "1-based line index", "", Value.Types.Invalid),
                         new FunctionDescription.Parameter("colIndex", Value.Types.Int, "1-based column index", "", Value.Types.Invalid),
                         new FunctionDescription.Parameter("stringValue", Value.Types.String, "the string value", "", Value.Types.Invalid),
                     },
                     new FunctionDescription.Parameter("", this.Type, "", "", Value.Types.Invalid)
                        );
                }
            }
        }

        /// <summary>
        /// Writes a CsvFile to disk and returns an Errors code, 0 (OK) on success.
        /// </summary>
        public class WriteCsvFile : Function
        {
            public WriteCsvFile()
                : base("WriteCsvFile", Value.Types.Int)
            {
            }
            public override int ArgumentCount
            {
                get { return 2; }
            }
            public override Value GetValue(EvaluatorStack stack)
            {
                // The filename is used as given; unlike OpenCsvFile it is not resolved against the
                // script's path.
                string filename = stack.PopString().Value;
                int hCsv = stack.PopInt().Value;
                Resource res = stack.Parent.Script.ResourceManager.Find(hCsv);
                CsvFile csv = res as CsvFile;
                int err = 0;
                if (csv != null)
                {
                    // Uses the file's current separator: the one detected on open, or the one
                    // chosen in NewCsvFile.
                    if (!csv.WriteFile(filename))
                    {
                        err = (int)Errors.WriteFailed;
                    }
                }
                else
                {
                    // A handle that is unknown or not a CsvFile gives InvalidHandle without
                    // touching the disk.
                    err = (int)Errors.InvalidHandle;
                }
                return new Int(err);
            }
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this,
                     "Write the csv file to the given filename.",
                     new List<FunctionDescription.Parameter>()
                     {
                         new FunctionDescription.Parameter("csvFile", Value.Types.Int, "(Handle for) csv file", "", Value.Types.Invalid),
                         new FunctionDescription.Parameter("filename", Value.Types.String, "the filename for the file to write", "", Value.Types.Invalid),
                     },
                     new FunctionDescription.Parameter("error", this.Type, "the resulting error code, OK for success", "", Value.Types.Invalid)
                        );
                }
            }
        }

        /// <summary>
        /// All error codes are zero or negative, so the descriptions can promise positive handles
        /// that never collide with them.
        /// </summary>
        public enum Errors { OK = 0, FileNotFound = -1, InvalidHandle = -2, ReadFailed = -3, WriteFailed = -4 };
    }
}
