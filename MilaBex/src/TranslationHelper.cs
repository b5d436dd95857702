/*
 * Sends the identity of a Windows Forms control to a local translator over a named pipe, and
 * writes each reply into that control's Text. GetControlId builds a dotted path of control names,
 * remembers the control and writes the language, the path and the current text to the pipe. Start
 * connects the pipe and begins an asynchronous read. PipeReadCallback passes each reply to the UI
 * thread and starts the next read, so only one read is pending at a time. Start must run before
 * GetControlId, which writes to _pipeClient.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO.Pipes;
using System.Text;
using System.Drawing;
using System.Security.Principal;
using NLog;

namespace MilaBex
{
    public class TranslationHelper
    {
        static ConcurrentQueue<string> queue = new ConcurrentQueue<string>();
        static Logger logger = LogManager.GetLogger("TranslationHelper");
        /// <summary>
        /// Sized to the pipe's InBufferSize once connected, and shared by every read.
        /// </summary>
        static Byte[] _byteBuffer = null;
        static NamedPipeClientStream _pipeClient = null;
        static IAsyncResult _pipeResult;
        static object _pipeState = new Object();
        /// <summary>
        /// volatile, so the callback thread sees the control most recently set on the UI thread.
        /// </summary>
        static volatile Control currentControl = null;

        [DllImport("user32.dll")]
        static extern IntPtr WindowFromPoint(Point pnt);

    	public static void Start()
        {
            StartClientNamedPipeListening();
        }

        private static void PipeReadCallback(IAsyncResult ar)
        {
            int byteCount = 0;

            // If the pipe has disconnected, EndRead is skipped, byteCount stays 0 and no new read
            // is started, which ends the listening loop.
            if (_pipeClient.IsConnected && _pipeClient.CanRead)
            {
                byteCount = _pipeClient.EndRead(ar);
            }

            if (byteCount > 0)
            {
                // In message mode one read returns one message, up to the buffer length.
                String response = Encoding.UTF8.GetString(_byteBuffer, 0, byteCount);

                Console.WriteLine(response);

                var control = currentControl;
                if (control != null)
                {
                	// Invoke runs the assignment on the thread that owns the control, because this
                	// callback runs on a pool thread.
                	control.Invoke(new MethodInvoker(() => { control.Text = response; }));
                }

                StartClientNamedPipeListening();
            }
        }

        private static void StartClientNamedPipeListening()
        {
            // The pipe is created only once; later calls just start another read.
            if (_pipeClient == null)
            {
                _pipeClient = new NamedPipeClientStream(".", "translator", PipeDirection.InOut,
                    PipeOptions.Asynchronous, TokenImpersonationLevel.Impersonation);

                try
                {
                    // Waits up to 100 ms. On timeout, _pipeClient stays set but is not connected.
                    _pipeClient.Connect(100);
                }
                catch (TimeoutException)
                {
                    MessageBox.Show("Translator timeout");
                    return;
                }

                // Message mode can only be set once the pipe is connected.
                _pipeClient.ReadMode = PipeTransmissionMode.Message;
                _byteBuffer = new Byte[_pipeClient.InBufferSize];
            }
            _pipeResult = _pipeClient.BeginRead(_byteBuffer, 0, _byteBuffer.Length, PipeReadCallback, _pipeState);
        }

        public static void Stop()
        {
            if (_pipeClient != null)
            {
                _pipeClient.Close();
                _pipeClient.Dispose();
            }
        }
        
        /// <summary>
        /// Follows Parent links until it reaches a control that has no parent.
        /// </summary>
        public Control GetRootControl(Control control)
        {
            if (control.Parent != null)
            {
                return GetRootControl(control.Parent);
            }
            return control;
        }

        public static Control GetControlAt(Control control, Point p)
        {
            if (control.Controls == null)
            {
                return control;
            }

            Control child = control.GetChildAtPoint(p);

            if (child == null)
            {
                return control;
            }

            // Recurses into the child with the point shifted by the child's negated Left and Top,
            // so each level works in its own client coordinates.
            return GetControlAt(child, p.Add(new Point(-child.Left, -child.Top)));
        }

        public static string GetControlIdAt(Control control, Point p)
        {
            Control child = GetControlAt(control, p);
            return GetControlId(child);
        }

        public static string GetControlId(Control control)
        {
            var ids = new System.Collections.Generic.List<string>();
            // BuildIdName adds the parents first, so the path runs from root to leaf, for example
            // "MainForm.panel1.okButton".
            BuildIdName(control, ref ids);
            var controlid = string.Join(".", ids.ToArray());

            currentControl = control;

            if (_pipeClient == null || !_pipeClient.IsConnected)
            {
                return controlid;
            }
            // Message format is language;id;text, for example "de;MainForm.okButton;OK". The write
            // blocks until it completes.
            var buffer = Encoding.UTF8.GetBytes(string.Format("{0};{1};{2}", Application.CurrentCulture.TwoLetterISOLanguageName, controlid, control.Text));
            _pipeClient.Write(buffer, 0, buffer.Length);

            return controlid;
        }

        static private void BuildIdName(Control control, ref System.Collections.Generic.List<string> ids)
        {
            if (control.Parent != null)
            {
                BuildIdName(control.Parent, ref ids);
            }
            ids.Add(control.Name);
        }
        
        public static void MouseHook_MouseAction(object sender, EventArgs e)
        {
            var clickItem = e as System.Windows.Forms.MouseEventArgs;
            if (clickItem == null)
            {
                return;
            }

            Console.WriteLine("right down at {0},{1}",clickItem.X,clickItem.Y);

            // Bounds are in screen coordinates, so this check treats the event location as a
            // screen point; PointToClient then converts it to the form's client coordinates.
            if (Form.ActiveForm != null && Form.ActiveForm.Bounds.Contains(clickItem.Location))
            {
                var p = Form.ActiveForm.PointToClient(clickItem.Location);

                var target = GetControlAt(Form.ActiveForm, p);
                var id = GetControlId(target);

                Console.WriteLine("  trying to find control at {0},{1}", p.X, p.Y);
                Console.WriteLine("  {0}", target);
                Console.WriteLine("  {0}", id);
            }
        }
    }
}
