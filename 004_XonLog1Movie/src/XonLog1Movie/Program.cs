/*
 * Runs the application only when no other process holds the named mutex, so a second launch ends
 * at once.
 */
using System;

namespace Lanvalor.SS2_Win
{
    public static class Program
    {
        static readonly System.Threading.Mutex _mutex = new System.Threading.Mutex(true, "{7926EE88-F5A5-417B-80EC-43CC6E69D618}");

        [STAThread]
        private static void Main()
        {
            // A zero timeout never blocks: if another running copy holds the mutex, this returns
            // false and Main exits without showing anything.
            if (_mutex.WaitOne(TimeSpan.Zero, true) == false) return;
            var app = new App();
            app.InitializeComponent();
            app.Run();
            _mutex.ReleaseMutex();
        }
    }
}
