using System.Windows;

namespace FlashAnzanKyogi
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Opens the cue sound before StartupUri shows the splash screen.
            SoundManager.Initialize();
        }
    }
}
