using System;
using System.Windows.Input;
using System.Windows;

using RSA911EditCheckerLib;

namespace RSA911EditChecker
{
    /// <summary>
    /// A disposable CursorWait class that changes the cursor to the Wait cursor
    /// in its constructor, and switches it back to the previous value when
    /// the object is disposed.
    /// This allows us to enclose the call to a long-running function in a using
    /// statement and be assurred that the cursor will be released when the
    /// function completes.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private Cursor _previousCursor;

        public WaitCursor()
        {
            // Saving the current override lets nested WaitCursors each restore the one outside
            // them. Null means no override was set, and disposing then restores null.
            _previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
        }
    }


        /// <summary>
        /// Interaction logic for App.xaml
        /// </summary>
    public partial class App : Application
    {
    }
}
