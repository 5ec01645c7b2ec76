using System.Windows;

using Lanvalor.SS2_Win.Common;
using Lanvalor.SS2_Win.Common.Settings;
using Lanvalor.SS2_Win.Utility.Views;

namespace Lanvalor.SS2_Win.Utility
{
    public partial class App : Application
    {
#if DEBUG
        const bool IsDebugBuild = true;
#else
        const bool IsDebugBuild = false;
#endif

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            LogUtil.Setup("Lanvalor", "XonLog1Utility", "utility", IsDebugBuild);
            Setting.Provider = new FileSettingsProvider();

            new MainWindow().Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            LogUtil.Shutdown();
            base.OnExit(e);
        }
    }
}
