/*
 * Asks the main form to save to the filename given at construction, passing true as the second
 * argument. A false return or an exception is logged as a failure.
 */
using System;

namespace GARTETRO
{
    public class SaveDocumentTask : AppTask
    {
        private string _filename;

        public SaveDocumentTask(string filename)
        {
            _filename = filename;
        }

        public override void Run()
        {
            try
            {
                if (!Program.MainForm.SaveDocument(_filename, true))
                {
                    Failed();
                }
            }
            catch (Exception e)
            {
                Failed(e);
            }

            // Reached whether the save succeeded or not, because the try block absorbs the
            // failure.
            base.Run();
        }

        public override string ToString()
        {
            return String.Format("SaveDocumentTask( {0} )", _filename);
        }
    }
}
