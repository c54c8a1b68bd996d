/*
 * A TextWriter that sends all output into a RichTextBox by appending text. Every Write overload
 * turns its argument into a string, using string.Format for the format overloads, and passes it to
 * Send. WriteLine overloads either add "\r" through SendLine or call the matching Write and then
 * WriteLine(). Because AppendText is called directly, writes must come from the thread that owns
 * the control.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.IO;

namespace CR_UnitTestRunner
{
    internal class StreamRedirect : TextWriter
    {
        /// <summary>
        /// This may be null, in which case every write is silently discarded.
        /// </summary>
        private RichTextBox _RichTextBox;

        public StreamRedirect(RichTextBox richTextBox)
        {
            _RichTextBox = richTextBox;
        }

        private void Send(string str)
        {
            // With no target box, output is dropped instead of throwing.
            if (_RichTextBox == null) return;
            _RichTextBox.AppendText(str);
        }

        private void SendLine(string str)
        {
            // Every line ends with a lone "\r", so WriteLine("ab") appends "ab\r".
            Send(str + "\r");
        }

        public override void Write(bool value)
        {
            Send(value.ToString());
        }

        public override void Write(char value)
        {
            Send(value.ToString());
        }

        public override void Write(Char[] buffer)
        {
            // Each character is appended separately, and a null buffer throws at the foreach.
            foreach(char c in buffer) Send(c.ToString());
		}

        public override void Write(Char[] buffer, int index, int count)
        {
            // Sends characters index through index+count-1; for example, index 2 and count 3 send
            // buffer[2], buffer[3] and buffer[4]. There is no range check, so an out-of-range
            // slice throws partway through after earlier characters have already been appended.
            for(int i=index;i<index + count;i++) Send(buffer[i].ToString());
		}

        public override void Write(decimal value)
        {
            Send(value.ToString());
        }

        public override void Write(double value)
        {
            Send(value.ToString());
        }

        public override void Write(float value)
        {
            Send(value.ToString());
        }

        public override void Write(int value)
        {
            Send(value.ToString());
        }

        public override void Write(long value)
        {
            Send(value.ToString());
        }

        public override void Write(object value)
        {
            // A null object is written as an empty string.
            Send(value == null ? "" : value.ToString());
        }

        public override void Write(string format, object arg0)
        {
            // string.Format uses the current culture, and a malformed format throws before
            // anything is appended.
            Send(string.Format(format, arg0));
        }

        public override void Write(string format, object arg0, object arg1)
        {
            Send(string.Format(format, arg0, arg1));
        }

        public override void Write(string format, object arg0, object arg1, object arg2)
        {
            Send(string.Format(format, arg0, arg1, arg2));
        }

        public override void Write(string format, params object[] arg)
        {
            Send(string.Format(format, arg));
        }

        public override void Write(string value)
        {
            Send(value);
        }

        [CLSCompliant(false)]
        public override void Write(uint value)
        {
            Send(value.ToString());
        }

        [CLSCompliant(false)]
        public override void Write(ulong value)
        {
            Send(value.ToString());
        }

        public override void WriteLine()
        {
            // A bare WriteLine appends only "\r", and the compound overloads below rely on this
            // for their line ending.
            SendLine("");
        }

        public override void WriteLine(bool value)
        {
            SendLine(value.ToString());
        }

        public override void WriteLine(char value)
        {
            SendLine(value.ToString());
        }

        public override void WriteLine(char[] buffer)
        {
            // The characters go out one at a time through Write, followed by a single "\r".
            Write(buffer);
            WriteLine();
        }

        public override void WriteLine(char[] buffer, int index, int count)
        {
            Write(buffer, index, count);
            WriteLine();
        }

        public override void WriteLine(decimal value)
        {
            SendLine(value.ToString());
        }

        public override void WriteLine(double value)
        {
            SendLine(value.ToString());
        }

        public override void WriteLine(float value)
        {
            SendLine(value.ToString());
        }

        public override void WriteLine(int value)
        {
            SendLine(value.ToString());
        }

        public override void WriteLine(long value)
        {
            SendLine(value.ToString());
        }

        public override void WriteLine(object value)
        {
            // As in Write(object), null produces just the line ending.
            SendLine(value == null ? "" : value.ToString());
        }

        public override void WriteLine(string format, object arg0)
        {
            // Formatting and the line ending are two separate appends, so other writes could land
            // between them.
            Write(format, arg0);
            WriteLine();
        }

        public override void WriteLine(string format, object arg0, object arg1)
        {
            Write(format, arg0, arg1);
            WriteLine();
        }

        public override void WriteLine(string format, object arg0, object arg1, object arg2)
        {
            Write(format, arg0, arg1, arg2);
            WriteLine();
        }

        public override void WriteLine(string format, params object[] arg)
        {
            Write(format, arg);
            WriteLine();
        }

        public override void WriteLine(string value)
        {
            SendLine(value);
        }

        [CLSCompliant(false)]
        public override void WriteLine(uint value)
        {
            SendLine(value.ToString());
        }

        [CLSCompliant(false)]
        public override void WriteLine(ulong value)
        {
            SendLine(value.ToString());
        }

        public override object InitializeLifetimeService()
        {
            // A null lease lets this writer live indefinitely when it is used across remoting
            // boundaries.
            return null;
        }

        public override Encoding Encoding
        {
            // Only reported to callers; text goes into the control as strings and is never encoded
            // here.
            get { return Encoding.Default; }
        }
    }
}
