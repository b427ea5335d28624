/*
 * Loads variables.txt from the executable's folder with MxCsvFile, parses each line into an
 * MxVariable and adds it to the modules passed in. It returns that same object. A read error, or
 * the first line that fails to parse, ends the loop and makes the result null. Variables added
 * before that line stay in the modules object.
 */
using System;
using System.Windows.Forms;
using Obnenex;
using System.IO;
using Path = System.IO.Path;

namespace GARTETRO
{
    public class VariablesTxtFile
    {
        /// <summary>
        /// Set to true to log each step as debug output. The warning on error is logged either way.
        /// </summary>
        public static bool Debug = false;

        private const string Filename = "variables.txt";

        public static MxModules Read( MxModules modules )
        {
            // Null or empty modules return null before the file is opened.
            if ( modules == null || modules.Count == 0 )
            {
                if ( Debug )
                    SystemLog.Debug( String.Format( "VariablesTxtFile.Read(): invalid argument" ) );
                return null;
            }

            string path = Path.Combine( Path.GetDirectoryName( Application.ExecutablePath ), Filename );

            if ( Debug )
                SystemLog.Debug( String.Format( "VariablesTxtFile.Read(): read file {0}", path ) );

            MxCsvFile file = new MxCsvFile( path );
            Error err = file.Read();
            if ( Error.IsOK( err ) )
            {
                int count = file.Lines.Count;
                if ( Debug )
                    SystemLog.Debug( String.Format( "VariablesTxtFile.Read(): parse {0} lines", count ) );
                // The loop condition stops at the first invalid line, so err holds that line's
                // error.
                for ( int i = 0; Error.IsOK( err ) && i < count; i++ )
                {
                    MxVariable var;
                    if ( MxVariable.TryParse( file.Lines[ i ], out var ) )
                    {
                        modules.AddVariable( var );
                    }
                    else
                    {
                        err = new Error( Error.Codes.MethodFailed, String.Format( "VariablesTxtFile.Read: invalid line {0}", file.Lines[ i ] ) );
                    }
                }
            }

            if ( Error.IsError( err ) )
            {
                SystemLog.Warning( String.Format( "VariablesTxtFile.Read(): error {0}", err ) );
                return null;
            }

            if ( Debug )
                SystemLog.Debug( String.Format( "VariablesTxtFile.Read(): ready" ) );
            return modules;
        }

    }
}
