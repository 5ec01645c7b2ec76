/*
 * Starts the WPF application only if this process gets the named mutex, so a second launch returns
 * at once without creating a window.
 */
using System;
using System.Threading;

namespace Lanvalor.SS2_Win.Utility
{
    public static class Program
    {
        static readonly Mutex _mutex = new Mutex(true, "{77361680-07CF-4B76-9493-4B18A0867CA2}");


        [STAThread]
        static void Main()
        {
            if (!_mutex.WaitOne(TimeSpan.Zero, true)) return;
            var app = new App();
            app.InitializeComponent();
            app.Run();
            _mutex.ReleaseMutex();
        }
    }
}
