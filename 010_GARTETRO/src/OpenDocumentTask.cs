/*
 * Opens the file named at construction through the main form, passing true as the second argument.
 * A false return or an exception is logged as a failure before the base run step.
 */
using System;

namespace GARTETRO
{
    public class OpenDocumentTask : AppTask
    {
        private string _filename;

        public OpenDocumentTask(string filename)
        {
            _filename = filename;
        }

        public override void Run()
        {
            try
            {
                if (!Program.MainForm.OpenDocument(_filename, true))
                {
                    Failed();
                }
            }
            catch (Exception e)
            {
                Failed(e);
            }

            base.Run();
        }

        public override string ToString()
        {
            // The filename appears in the failure messages that Failed builds from this text.
            return String.Format("OpenDocumentTask( {0} )", _filename);
        }
    }
}
