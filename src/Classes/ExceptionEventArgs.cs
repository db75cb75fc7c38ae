/*
 * Event data that carries a caught exception together with a flag telling handlers whether to show
 * it to the user.
 */
using System;

namespace RLT
{
    class ExceptionEventArgs: EventArgs
    {
        private Exception e;
        private bool displayToUser;

        public ExceptionEventArgs(Exception e, bool displayToUser)
        {
            this.e = e;
            this.displayToUser = displayToUser;
        }

        public Exception ExceptionFired { get { return e; } }
        public bool DisplayToUser { get { return displayToUser; } }
    }
}
