// Stand-in for MahApps.Metro's window placement saving (the package is not served here):
// the placement is loaded when the window's handle exists and saved when it closes, through user32.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

using MahApps.Metro.Native;

namespace MahApps.Metro.Controls
{
    public interface IWindowPlacementSettings
    {
        WINDOWPLACEMENT? Placement { get; set; }
        bool UpgradeSettings { get; set; }
        void Reload();
        void Save();
        void Upgrade();
    }

    public static class WindowSettings
    {
        public static void SetSave(DependencyObject dependencyObject, IWindowPlacementSettings settings)
        {
            var window = (Window)dependencyObject;
            // This stub never reads UpgradeSettings or calls Upgrade. MahApps.Metro upgrades the
            // stored settings first when UpgradeSettings is true.
            window.SourceInitialized += (s, e) =>
            {
                settings.Reload();
                if (settings.Placement is WINDOWPLACEMENT placement)
                {
                    SetWindowPlacement(new WindowInteropHelper(window).Handle, ref placement);
                }
            };
            window.Closing += (s, e) =>
            {
                var placement = new WINDOWPLACEMENT { length = Marshal.SizeOf(typeof(WINDOWPLACEMENT)) };
                if (GetWindowPlacement(new WindowInteropHelper(window).Handle, ref placement))
                {
                    settings.Placement = placement;
                    settings.Save();
                }
            };
        }

        [DllImport("user32.dll")]
        static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        static extern bool SetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);
    }
}

namespace MahApps.Metro.Native
{
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
    }
}
