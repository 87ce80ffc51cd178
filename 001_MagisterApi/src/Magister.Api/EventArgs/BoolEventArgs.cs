/*
 * Event arguments that hand a single settable boolean Result to event handlers.
 */
using System;

namespace Magister.Api.EventArgs
{
    public class BoolEventArgs : System.EventArgs
    {
        public bool Result { get; set; }

        public BoolEventArgs()
        {
        }
    }
}
