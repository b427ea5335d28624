/*
 * Runs a FileSystemOperationCommand on a worker thread while this form shows its progress. Shown
 * resets the shared fields and starts a MyThread whose body, OperationThread, calls Execute and
 * then sets _completed. ProgressUpdate stores the operation name, message, fraction and elapsed
 * time, and returns false once the user has confirmed Cancel. A UI timer copies those fields into
 * the controls; once _completed is set, it reports the response and closes the form. FormClosing
 * refuses to close until the command has finished, then stops the timer and stops and disposes the
 * thread.
 */
using System;
using System.Windows.Forms;

namespace Obnenex
{
    public partial class FormFileSystemOperation : Form
    {
        /// <summary>
        /// These fields are shared between the worker thread, ProgressUpdate and timer1_Tick on the
        /// UI thread, and Shown resets all of them each time it fires.
        /// </summary>
        FileSystemOperationCommand _command = null;
        Log                        _log     = null;
        MyThread                   _thread  = null;
        bool                       _completed = false;
        Response                   _response = null;
        bool                       _cancel   = false;

        string _operation = "";
        string _message   = "";
        /// <summary>
        /// Expected to be a fraction from 0 to 1: UpdateData multiplies it by 100 for the label and
        /// scales it onto the progress bar range.
        /// </summary>
        double _progress  = 0;
        TimeSpan _elapsedTime = new TimeSpan(0);

        public FormFileSystemOperation(FileSystemOperationCommand command, Log log = null)
        {
            _command = command;
            _log     = log;

            InitializeComponent();
        }

        private void FormFileSystemOperation_Load(object sender, EventArgs e)
        {
        }

        private void FormFileSystemOperation_Shown(object sender, EventArgs e)
        {
            _completed = false;
            _response  = null;
            _cancel    = false;

            _operation   = "";
            _message     = "";
            _progress    = 0;
            _elapsedTime = new TimeSpan(0);

            _thread = new MyThread("FileSystem.Operation", null, OperationThread);
            _thread.Start();

            // Polling on the UI thread keeps every control update off the worker thread;
            // ProgressUpdate only stores values.
            timer1.Enabled = true;
        }

        private void FormFileSystemOperation_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close attempt before the worker finishes is vetoed, including Esc or the Cancel
            // button through CancelButton and its DialogResult.
            if (!_completed)
            {
                e.Cancel = true;
            }
            else
            {
                timer1.Enabled = false;

                // Failures from Stop and Dispose are swallowed so that closing always goes ahead.
                try
                {
                    _thread.Stop();
                }
                catch (Exception)
                {
                }

                try
                {
                    _thread.Dispose();
                }
                catch (Exception)
                {
                }

            }
        }

        private void FormFileSystemOperation_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            string caption = "Cancel";
            if (MessageBox.Show("Cancel operation?", caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            // The flag reaches the command only as the return value of its next ProgressUpdate
            // call; disabling the button keeps the question from being asked twice.
            _cancel = true;
            buttonCancel.Enabled = false;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            UpdateData();

            // _completed is set only after _response has been assigned, so a tick that sees
            // completion also sees the final response.
            if (_completed)
            {
                timer1.Enabled = false;
                if (_response == null)
                {
                    MessageBox.Show(string.Format("No response!"), _operation, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    // OK and Aborted show nothing. Exception stays silent when its status text
                    // contains "Canceled by user".
                    switch (_response.ErrorCode)
                    {
                        case (int)Error.Codes.OK:
                            break;
                        case (int)Error.Codes.Aborted:
                            break;
                        case (int)Error.Codes.Exception:
                            {
                                string msg = _response.StatusString;
                                if (msg.IndexOf("Canceled by user") < 0)
                                {
                                    MessageBox.Show(_response.StatusString, _operation, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                            break;
                        default:
                            MessageBox.Show(_response.StatusString, _operation, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            break;
                    }
                }

                // Close now succeeds because _completed is true, so FormClosing stops and disposes
                // the thread.
                this.Close();
            }
        }

        void OperationThread(MyThread thread)
        {
            // Execute runs on the worker thread; progress reported during it is held in fields
            // until the next timer tick.
            _response = _command.Execute(_log);

            thread.StopRequest();

            // Set last, because the timer treats this flag as the signal that _response is final.
            _completed = true;
        }

        public bool ProgressUpdate(object tag, string operation, string message, double progress, TimeSpan elapsedTime)
        {
            _operation = operation;
            _message   = message;
            _progress  = progress;
            _elapsedTime = elapsedTime;

            // Returning false tells the caller that the user asked to cancel.
            return !_cancel;
        }

        void UpdateData()
        {
            // Each property is assigned only when its value changed, so controls are not reset on
            // every tick.
            if (this.Text != _operation)
            {
                this.Text = _operation;
            }

            if (textBoxMessage.Text != _message)
            {
                textBoxMessage.Text = _message;
            }

            string s = string.Format("{0} ({1}%)...", _operation, (int)(100 * _progress));
            if (labelProgress.Text != s)
            {
                labelProgress.Text = s;
            }

            // With the default range 0..100, a _progress of 0.375 gives the label "Copy (37%)..."
            // and a Value of 37. A fraction above 1 or below 0 gives a value outside
            // Minimum..Maximum, and ProgressBar rejects that with an exception.
            int d = progressBar.Minimum + (int)((double)(progressBar.Maximum - progressBar.Minimum) * _progress);
            if (progressBar.Value != d)
            {
                progressBar.Value = d;
            }
        }
    }
}
