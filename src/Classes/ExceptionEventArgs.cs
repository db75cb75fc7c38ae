using System;

namespace RLT
{
    class ExceptionEventArgs: EventArgs
    {
        private Exception e;
        private bool messageBox;

        public ExceptionEventArgs(Exception e, bool message)
        {
            this.e = e;
            messageBox = message;
        }

        public Exception ExceptionFired { get { return e; } }
        public bool DisplayToUser { get { return messageBox; } }
    }
}
