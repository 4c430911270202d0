/*
 * Carries an ApplicationState value as the payload of an event.
 */
using System;

namespace GalvoLio.DataModel
{
    public class ApplicationStateEventArgs : EventArgs
    {
        public ApplicationState AppState { get; set; }
    }
}
