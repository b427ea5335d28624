/*
 * When run from the queue, sets the main form's auto-detection flag to the value captured at
 * construction. Any exception is turned into a logged failure before the base run step is called.
 */
using System;

namespace GARTETRO
{
    public class EnableAutoDetectionTask : AppTask
    {
        private bool _enable;

        public EnableAutoDetectionTask(bool enable)
        {
            _enable = enable;
        }

        public override void Run()
        {
            try
            {
                Program.MainForm.AutoDetectionEnabled = _enable;
            }
            catch (Exception e)
            {
                Failed(e);
            }

            base.Run();
        }

        public override string ToString()
        {
            return String.Format("EnableAutoDetectionTask( {0} )", _enable);
        }
    }
}
