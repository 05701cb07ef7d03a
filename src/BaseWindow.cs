using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace FlashAnzanKyogi
{
    /// <summary>
    /// 各画面の基底クラス
    /// </summary>
    public class BaseWindow : Window
    {
        /// <summary>
        /// Shows the window full screen, without a frame, and scales the grid from a 1920×1080
        /// layout to the screen.
        /// </summary>
        protected void AdjustFullScreen(Grid grid)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            WindowState = WindowState.Maximized;
            grid.Width = 1920;
            grid.Height = 1080;
            grid.LayoutTransform = new ScaleTransform(SystemParameters.PrimaryScreenWidth / 1920, SystemParameters.PrimaryScreenHeight / 1080);
        }

        /// <summary>
        /// Shows the next window; once it has rendered it becomes MainWindow, and this window
        /// closes 500 ms later.
        /// </summary>
        public void showNext(Window next)
        {
            next.ContentRendered += (_sender, _e) =>
            {
                Application.Current.MainWindow = next;

                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                timer.Tick += (_s2, _e2) =>
                {
                    timer.Stop();
                    Close();
                };
                timer.Start();
            };
            next.Show();
        }

        /// <summary>
        /// 暗算ソフトを終了する
        /// </summary>
        protected void processExit()
        {
            SoundManager.Uninitialize();
            Application.Current.Shutdown();
        }
    }
}
