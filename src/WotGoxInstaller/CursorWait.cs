/*
 * Shows a wait cursor for the length of a using block. The constructor sets either AppStarting or
 * WaitCursor, and can also set the application-wide wait flag; Dispose restores the default cursor
 * and clears that flag.
 */
using System;
using System.Windows.Forms;

namespace WotGoxInstaller
{
    public class CursorWait : IDisposable
    {
        public CursorWait( bool appStarting = false, bool applicationCursor = false)
        {
            Cursor.Current = appStarting ? Cursors.AppStarting : Cursors.WaitCursor;
            if ( applicationCursor) Application.UseWaitCursor = true;
        }

        public void Dispose()
        {
            Cursor.Current = Cursors.Default;
            Application.UseWaitCursor = false;
        }
    }
}
