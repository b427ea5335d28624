/*
 * Asks the main form to create a new document, passing true, and records a failure if that call
 * returns false or throws. The base run step is called afterwards.
 */
using System;

namespace GARTETRO
{
    public class NewDocumentTask : AppTask
    {
        public override void Run()
        {
            try
            {
                if (!Program.MainForm.NewDocument(true))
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
            return String.Format("NewDocumentTask");
        }
    }
}
